/*
 * Defines the closed set of TympStar Classic test types as Enumeration<TestType> values, each
 * named by a moniker equal to its field name. TestTypeEncoder maps these values to and from the
 * two-character codes used in messages.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Types
{
    /// <summary>
    /// The class is sealed and its constructor is private, so the eleven static fields hold the
    /// only instances. Use those fields rather than creating new values.
    /// </summary>
    public sealed class TestType : Enumeration<TestType>
    {
        #region Enumerated Types

        /// <summary>
        /// These fields stay null until the static constructor runs, which the runtime does before
        /// any static member is first accessed.
        /// </summary>
        public static readonly TestType TympDiagnostic;
        public static readonly TestType TympScreening;
        public static readonly TestType ReflexThreshold;
        public static readonly TestType ReflexDecay;
        public static readonly TestType EtfIntactTm;
        public static readonly TestType EtfPerforatedTm;
        public static readonly TestType Arlt;
        public static readonly TestType AcousticReflexSensitization;
        public static readonly TestType MultipleFrequencyScreen1;
        public static readonly TestType MultipleFrequencyScreen2;
        public static readonly TestType MultipleFrequencyScreen3;

        #endregion Enumerated Types

        /// <summary>
        /// Initializes all the static fields
        /// </summary>
        static TestType()
        {
            TympDiagnostic = new TestType("TympDiagnostic");
            TympScreening = new TestType("TympScreening");
            ReflexThreshold = new TestType("ReflexThreshold");
            ReflexDecay = new TestType("ReflexDecay");
            EtfIntactTm = new TestType("EtfIntactTm");
            EtfPerforatedTm = new TestType("EtfPerforatedTm");
            Arlt = new TestType("Arlt");
            AcousticReflexSensitization = new TestType("AcousticReflexSensitization");
            MultipleFrequencyScreen1 = new TestType("MultipleFrequencyScreen1");
            MultipleFrequencyScreen2 = new TestType("MultipleFrequencyScreen2");
            MultipleFrequencyScreen3 = new TestType("MultipleFrequencyScreen3");

            // This is set after all the values exist, so the default is a non-null instance.
            // TympDiagnostic becomes the value of Enumeration<TestType>.DefaultValue.
            DefaultValue = TympDiagnostic;
        }

        /// <summary>
        /// Creates an instance of the class
        /// </summary>
        /// <param name="moniker">The moniker to use as the name of the enumerated
        /// value</param>
        private TestType(string moniker)
            : base(moniker)
        {
        }
    }
}
