/*
 * Holds the stored outcome for one stimulus level of one tone: whether it was tested, the
 * detection flag, the peak compliance and the pressure used, read as four consecutive 16-bit
 * values.
 */
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public class ReflexResultsPerLevel
    {
        public ushort ThisReflexLevelTested;
        /// <summary>
        /// ProbeSpecificResults reads zero here as a detected reflex.
        /// </summary>
        public ushort ReflexDetected;
        public short MaxReflexCompliance;
        public short ActualPressureAtWhichReflexWasPerformed;

        public static ReflexResultsPerLevel Read(AllegroDataReader reader)
        {
            return new ReflexResultsPerLevel
            {
                ThisReflexLevelTested = reader.ReadUInt16(),
                ReflexDetected = reader.ReadUInt16(),
                MaxReflexCompliance = reader.NextInt16(),
                ActualPressureAtWhichReflexWasPerformed = reader.NextInt16(),
            };
        }
    }    
}
