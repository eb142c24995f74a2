/*
 * Reads one tone's summary values followed by its per-level records; ProbeSpecificResults.Read
 * calls this once per reflex tone.
 */
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public class ReflexResultsPerTone
    {
        /// <summary>
        /// Fixed at 4 here rather than taken from DataFormatVersionInfo; it equals that class's
        /// NO_OF_STAP_LEVELS, which sizes the stimulus level array indexed by the same level
        /// positions.
        /// </summary>
        private const int NO_OF_STAP_LEVELS = 4;

        public short FirstMaxReflexCompliance;
        public ushort LowestSPLAtWhichReflexFound;
        public ushort AtLeastOneReflexDetected;

        public ReflexResultsPerLevel[] reflexResultsPerLevel; 

        public static ReflexResultsPerTone Read(AllegroDataReader reader)
        {
            var r = new ReflexResultsPerTone();
            r.FirstMaxReflexCompliance = reader.NextInt16();
            r.LowestSPLAtWhichReflexFound = reader.ReadUInt16();
            r.AtLeastOneReflexDetected = reader.ReadUInt16();
            r.reflexResultsPerLevel = new ReflexResultsPerLevel[NO_OF_STAP_LEVELS];
            for (int i = 0; i < NO_OF_STAP_LEVELS; i++)
            {
                r.reflexResultsPerLevel[i] = ReflexResultsPerLevel.Read(reader);
            }

            return r;
        }
    }
}
