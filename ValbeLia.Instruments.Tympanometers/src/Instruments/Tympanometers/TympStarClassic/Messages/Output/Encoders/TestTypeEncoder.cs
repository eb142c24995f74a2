/*
 * Maps each TympStar Classic test type to its two-character code and back, using a fixed-width
 * string encoder.
 */
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Types;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Encoders
{
    /// <summary>
    /// Provides methods to encode and decode a <see cref="TestType"/>
    /// </summary>
    public class TestTypeEncoder : FixedStringEncoder<TestType>
    {
        /// <summary>
        /// The constructor is private, so this static instance is the only one.
        /// </summary>
        public static readonly TestTypeEncoder Instance = new TestTypeEncoder();

        /// <summary>
        /// Initializes the private <see cref="TestType"/> to string mappings.
        /// </summary>
        private TestTypeEncoder()
            : base(2)
        {
            // Codes are two characters wide, so single digits carry a leading space. Decoding " 7"
            // gives Arlt, and encoding ReflexDecay writes " 6". A one-character "7" does not match
            // these keys.
            Add(" 0", TestType.TympDiagnostic);
            Add(" 1", TestType.TympScreening);
            Add(" 2", TestType.ReflexThreshold);
            Add(" 4", TestType.EtfIntactTm);
            Add(" 5", TestType.EtfPerforatedTm);
            Add(" 6", TestType.ReflexDecay);
            Add(" 7", TestType.Arlt);
            Add(" 8", TestType.AcousticReflexSensitization);
            Add(" 9", TestType.MultipleFrequencyScreen1);
            Add("10", TestType.MultipleFrequencyScreen2);
            Add("11", TestType.MultipleFrequencyScreen3);
        }
    }
}
