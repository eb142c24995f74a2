using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     The signal type.
    /// </summary>
    public sealed class SignalType : Enumeration<SignalType>
    {
        #region Static Fields

        /// <summary>
        ///     The Unknown signal type.
        /// </summary>
        public static readonly SignalType Unknown;

        /// <summary>
        ///     The application status of no signal.
        /// </summary>
        public static readonly SignalType NoSignalApplied;

        /// <summary>
        ///     Indicates a pure tone.
        /// </summary>
        public static readonly SignalType PureTone;

        /// <summary>
        ///     Indicates a NarrowBand Noise.
        /// </summary>
        public static readonly SignalType NarrowBandNoise;

        /// <summary>
        ///     Indicates a SpeechNoise.
        /// </summary>
        public static readonly SignalType SpeechNoise;

        /// <summary>
        ///     Indicates a WhiteNoise.
        /// </summary>
        public static readonly SignalType WhiteNoise;

        /// <summary>
        ///     Indicates an auxiliary signal.
        /// </summary>
        public static readonly SignalType AuxiliarySignal;

        /// <summary>
        ///     indicates a Microphone.
        /// </summary>
        public static readonly SignalType Microphone;

        /// <summary>
        ///     The PED noise.
        /// </summary>
        public static readonly SignalType PedNoise;

        #endregion Static Fields

        #region Constructors

        /// <summary>
        ///     Initializes static members of the <see cref="SignalType" /> class.
        /// </summary>
        static SignalType()
        {
            // The monikers are the stored identity of each signal, so renaming one breaks matching
            // of previously saved values.
            Unknown = new SignalType("Unknown", Resources.UnknownPhrase);
            NoSignalApplied = new SignalType("NoSignalApplied", Resources.NoSignalAppliedPhrase);
            PureTone = new SignalType("PureTone", Resources.PureTonePhrase);
            NarrowBandNoise = new SignalType("NarrowBandNoise", Resources.NarrowbandNoise);
            SpeechNoise = new SignalType("SpeechNoise", Resources.SpeechNoise);
            WhiteNoise = new SignalType("WhiteNoise", Resources.WhiteNoise);
            AuxiliarySignal = new SignalType("AuxiliarySignal", Resources.AuxiliarySignalPhrase);
            Microphone = new SignalType("Microphone", Resources.MicrophonePhrase);
            PedNoise = new SignalType("PedNoise", Resources.PedNoise);
            // The default is NoSignalApplied, not Unknown, so a signal that was never set reads as
            // no signal being present.
            DefaultValue = NoSignalApplied;
        }

        /// <summary>
        ///      Initializes a new instance of the <see cref="SignalType" /> class.
        /// </summary>
        /// <param name="moniker">The moniker.</param>
        /// <param name="phrase">The phrase.</param>
        private SignalType(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }

        #endregion Constructors
    }
}
