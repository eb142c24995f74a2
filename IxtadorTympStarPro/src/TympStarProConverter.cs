/*
 * Translates enum and string values from two TympStarPro XML schema versions, the Two_Zero and
 * One_Two_One namespaces, into domain-model values: ear, probe tone, stimulus, latency label,
 * stimulus-ear status, admittance status and stimulus event. Every lookup except the string
 * latency label scans a tuple table and keeps the first pair whose key is equal to the input by
 * Equals. When nothing matches, that lookup returns the default of its result type. Latency labels
 * given as strings go through a fixed switch that ends in LatencyLabel.None.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using System.Linq;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {
        private const int NUMBER_OF_PATIENT_INITIALS = 3;

        private const int NO_OF_STAP_LEVELS = 4;

        private const int NUMBER_OF_REFLEX_PURE_TONES = 4;

        private const int NUMBER_OF_REFLEX_NOISE_SIGNALS = 1;

        /// <summary>
        /// Matches the sum of the pure-tone and noise counts above (4 + 1 = 5). The three are
        /// separate literals, so changing one does not update the others.
        /// </summary>
        private const int TOTAL_NO_OF_REFLEX_CONFIGS = 5;

        private const int NO_OF_MEASUREMENT_STEPS = 100;

        private static Ear GetEar(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.EarSide earSide)
        {
            // This is a linear scan, so on a duplicate key the first listed pair wins. An
            // unmatched side yields default(Ear) rather than throwing.
            return EarMapper.Where(tuple => Equals(tuple.Item1, earSide)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        private static Ear GetEarFromTSP1(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.EarSide earSide)
        {
            // EarSide here is the One_Two_One type, which is distinct from the Two_Zero one. A
            // Two_Zero value compared by Equals therefore never matches a key in this table.
            return EarMapperTSP1.Where(tuple => Equals(tuple.Item1, earSide)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        public static ProbeTone GetProbeTone(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ProbeToneFrequency frequency)
        {
            return ProbeToneMapper.Where(tuple => Equals(tuple.Item1, frequency)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        public static ProbeTone GetProbeToneFromTSP1(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ProbeToneFrequency frequency)
        {
            return ProbeToneMapperTSP1.Where(tuple => Equals(tuple.Item1, frequency)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        /// <summary>
        /// Equals on strings is ordinal and case-sensitive, so the text must match a key exactly.
        /// Any difference in case or surrounding whitespace gives default(ProbeTone).
        /// </summary>
        public static ProbeTone GetProbeTone(
            string frequency)
        {
            return WideBandProbeToneMapper.Where(tuple => Equals(tuple.Item1, frequency)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        private static Stimulus GetStimulus(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Stimulus stimulus)
        {
            return StimulusMapper.Where(tuple => Equals(tuple.Item1, stimulus)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        private static Stimulus GetStimulusFromTSP1(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Stimulus stimulus)
        {
            return StimulusMapperTSP1.Where(tuple => Equals(tuple.Item1, stimulus)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        private static LatencyLabel GetLatencyLabel(
            string label)
        {
            // Matching is case-sensitive, so "p1", any unlisted text and a null label all fall to
            // the default branch.
            switch (label)
            {
                case "P1":
                    return LatencyLabel.P1;
                case "P2":
                    return LatencyLabel.P2;
                case "P3":
                    return LatencyLabel.P3;
                case "P4":
                    return LatencyLabel.P4;
                case "Rise":
                    return LatencyLabel.Rise;
                case "Fall":
                    return LatencyLabel.Fall;
                default:
                    return LatencyLabel.None;
            }
        }

        private static LatencyLabel GetLatencyLabelFromTSP1(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Label label)
        {
            return LatencyLabelMapperTSP1.Where(tuple => Equals(tuple.Item1, label)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        private static StimulusEarStatus GetStimulusEarStatus(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar stimulusEar,
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType stimulusType)
        {
            // Both the ear and the stimulus type must match within the same tuple; a pair matching
            // only one of them is skipped. The third item is the result, and an unmatched pair
            // gives default(StimulusEarStatus).
            return StimulusEarStatusMapper.Where(tuple => Equals(tuple.Item1, stimulusEar) && Equals(tuple.Item2, stimulusType)).Select(tuple => tuple.Item3).FirstOrDefault();
        }

        private static StimulusEarStatus GetStimulusEarStatusFromTSP1(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusEar stimulusEar,
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusType stimulusType)
        {
            return StimulusEarStatusMapperTSP1.Where(tuple => Equals(tuple.Item1, stimulusEar) && Equals(tuple.Item2, stimulusType)).Select(tuple => tuple.Item3).FirstOrDefault();
        }

        private static AdmittanceStatus GetAdmittanceStatus(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Admittance admittance)
        {
            // Uses the same first-match, default-on-miss rule, so an unknown admittance value is
            // reported as the default AdmittanceStatus rather than raising an error.
            return AdmittanceMapper.Where(tuple => Equals(tuple.Item1, admittance)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        private static AdmittanceStatus GetAdmittanceStatusFromTSP1(
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Admittance admittance)
        {
            return AdmittanceMapperTSP1.Where(tuple => Equals(tuple.Item1, admittance)).Select(tuple => tuple.Item2).FirstOrDefault();
        }

        private static StimulusEvent GetStimulusEvent(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TimeFromStimulus timeFromStimulus)
        {
            // The key is a Two_Zero TimeFromStimulus; a missing entry yields
            // default(StimulusEvent) with no error.
            return EventMapper.Where(tuple => Equals(tuple.Item1, timeFromStimulus)).Select(tuple => tuple.Item2).FirstOrDefault();
        }
    }
}
