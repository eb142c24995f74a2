using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     The output transducer of a signal.
    /// </summary>
    public sealed class SignalOutputType : Enumeration<SignalOutputType>
    {
        #region Static Fields

        /// <summary>
        ///     Unknown to be use for SignalOuputType
        /// </summary>
        public static readonly SignalOutputType Unknown;

        /// <summary>
        ///     No signal output
        /// </summary>
        public static readonly SignalOutputType NoSignalOutput;

        /// <summary>
        ///     signal output is Air conductor.
        /// </summary>
        public static readonly SignalOutputType AirConductor;

        /// <summary>
        ///     signal output is Bone conductor.
        /// </summary>
        public static readonly SignalOutputType BoneConductor;

        /// <summary>
        ///     signal output is Bone mastoid conductor.
        /// </summary>
        public static readonly SignalOutputType BoneMastoidConductor;

        /// <summary>
        ///     signal output is Free Field.
        /// </summary>
        public static readonly SignalOutputType FreeField;

        /// <summary>
        ///     signal output is Insert Phone.
        /// </summary>
        public static readonly SignalOutputType InsertPhone;

        /// <summary>
        ///     signal output is Bone conductor at forehead.
        /// </summary>
        public static readonly SignalOutputType BoneConductorForehead;

        #endregion Static Fields

        #region Constructors

        /// <summary>
        ///     Initializes static members of the <see cref="SignalOutputType"/> class.
        /// </summary>
        static SignalOutputType()
        {
            // Unknown is shown with the Unaided phrase, not the shared Unknown phrase used by the
            // other enumerations.
            Unknown = new SignalOutputType("Unknown", Resources.Unaided);
            NoSignalOutput = new SignalOutputType("NoSignalOutput", Resources.NoSignalOutputPhrase);
            AirConductor = new SignalOutputType("AirConductor", Resources.AirConductorPhrase);
            BoneConductor = new SignalOutputType("BoneConductor", Resources.BoneConductorPhrase);
            BoneMastoidConductor = new SignalOutputType("BoneMastoidConductor", Resources.BoneMastoidConductorPhrase);
            FreeField = new SignalOutputType("FreeField", Resources.FreeFieldPhrase);
            InsertPhone = new SignalOutputType("InsertPhone", Resources.InsertPhonePhrase);
            BoneConductorForehead = new SignalOutputType("BoneConductorForehead", Resources.BoneConductorForeheadPhrase);
            // The default is NoSignalOutput, not Unknown, so an output that was never set reads as
            // no transducer in use.
            DefaultValue = NoSignalOutput;
        }

        /// <summary>
        ///      Initializes a new instance of the <see cref="SignalOutputType" /> class.
        /// </summary>
        /// <param name="moniker">The moniker.</param>
        /// <param name="phrase">The phrase.</param>
        private SignalOutputType(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }
        #endregion Constructors
    }
}
