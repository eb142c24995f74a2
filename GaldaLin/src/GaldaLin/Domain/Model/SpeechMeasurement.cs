/*
 * Defines nine speech measurements whose display text and initial moniker both come from localized
 * resources. GetEnglishMoniker maps a value, or a string equal to one value's Moniker, to a fixed
 * short code such as SRT. It tests the nine values in declaration order, so the first match wins.
 * The constructor passes each new instance through that lookup and stores the result as its
 * Moniker. DefaultValue is a separate instance created with the code of SpeechReceptionThreshold
 * as its moniker.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class SpeechMeasurement : Enumeration<SpeechMeasurement>
    {
        #region Public Properties

        public static readonly SpeechMeasurement SpeechReceptionThreshold;

        public static readonly SpeechMeasurement SpeechDetectionThreshold;

        public static readonly SpeechMeasurement WordRecognitionScore;

        public static readonly SpeechMeasurement SentenceRecognitionScore;

        public static readonly SpeechMeasurement SentenceRecognitionScoreAudiogram;

        public static readonly SpeechMeasurement WordRecognitionScoreMultiSyllabic;

        public static readonly SpeechMeasurement WordRecognitionScoreSingleSyllabic;

        public static readonly SpeechMeasurement UncomfortableListening;

        public static readonly SpeechMeasurement MostComfortableListening;
        #endregion

        #region Constructors

        static SpeechMeasurement()
        {
            // In the static constructor, each instance is looked up before its own field is
            // assigned, so it cannot match itself; it keeps the resource text as moniker unless an
            // earlier value already counts as equal to it.
            SpeechReceptionThreshold = new SpeechMeasurement(Resources.SpeechReceptionThreshold, Resources.SpeechReceptionThreshold);
            SpeechDetectionThreshold = new SpeechMeasurement(Resources.SpeechDetectionThreshold, Resources.SpeechDetectionThreshold);
            WordRecognitionScore = new SpeechMeasurement(Resources.WordRecognitionScore, Resources.WordRecognitionScore);
            SentenceRecognitionScore = new SpeechMeasurement(Resources.SentenceRecognitionScore, Resources.SentenceRecognitionScore);
            SentenceRecognitionScoreAudiogram = new SpeechMeasurement(Resources.SentenceRecognitionScoreAudiogram, Resources.SentenceRecognitionScoreAudiogram);
            WordRecognitionScoreMultiSyllabic = new SpeechMeasurement(Resources.WordRecognitionScoreMultiSyllabic, Resources.WordRecognitionScoreMultiSyllabic);
            WordRecognitionScoreSingleSyllabic = new SpeechMeasurement(Resources.WordRecognitionScoreSingleSyllabic, Resources.WordRecognitionScoreSingleSyllabic);
            UncomfortableListening = new SpeechMeasurement(Resources.UncomfortableListening, Resources.UncomfortableListening);
            MostComfortableListening = new SpeechMeasurement(Resources.MostComfortableListening, Resources.MostComfortableListening);

            // SpeechReceptionThreshold is assigned by this point, so GetEnglishMoniker returns
            // SRT; the default is built with SRT as its moniker and the resource text as its
            // label.
            DefaultValue = new SpeechMeasurement(GetEnglishMoniker(SpeechReceptionThreshold), Resources.SpeechReceptionThreshold);
        }

        private SpeechMeasurement(string moniker, string linguaFranca)
         : base(moniker, linguaFranca)
        {
            Moniker = GetEnglishMoniker(this);
        }

        #endregion

        public static string GetEnglishMoniker(SpeechMeasurement speechMeasurement)
        {
            // The instance checks run in declaration order, so if two values compared equal, the
            // code of the earlier one would be returned.
            if (Equals(speechMeasurement, SpeechReceptionThreshold))
            {
                return "SRT";
            }

            if (Equals(speechMeasurement, SpeechDetectionThreshold))
            {
                return "SDT";
            }

            if (Equals(speechMeasurement, WordRecognitionScore))
            {
                return "WRS";
            }

            if (Equals(speechMeasurement, SentenceRecognitionScore))
            {
                return "SRS";
            }
            if (Equals(speechMeasurement, SentenceRecognitionScoreAudiogram))
            {
                return "SRSA";
            }
            if (Equals(speechMeasurement, WordRecognitionScoreMultiSyllabic))
            {
                return "WRSM";
            }
            if (Equals(speechMeasurement, WordRecognitionScoreSingleSyllabic))
            {
                return "WRSS";
            }
            if (Equals(speechMeasurement, UncomfortableListening))
            {
                return "UCL";
            }
            if (Equals(speechMeasurement, MostComfortableListening))
            {
                return "MCL";
            }

            // An instance that is none of the nine keeps its own Moniker; speechMeasurement must
            // not be null, because its Moniker is read here.
            return speechMeasurement.Moniker;
        }

        public static string GetEnglishMoniker(string monikerValue)
        {
            // This compares against each value's Moniker, which holds the resource text, so
            // passing SpeechReceptionThreshold.Moniker returns SRT; a string equal to two monikers
            // gets the earlier code.
            if (Equals(monikerValue, SpeechReceptionThreshold.Moniker))
            {
                return "SRT";
            }

            if (Equals(monikerValue, SpeechDetectionThreshold.Moniker))
            {
                return "SDT";
            }

            if (Equals(monikerValue, WordRecognitionScore.Moniker))
            {
                return "WRS";
            }

            if (Equals(monikerValue, SentenceRecognitionScore.Moniker))
            {
                return "SRS";
            }
            if (Equals(monikerValue, SentenceRecognitionScoreAudiogram.Moniker))
            {
                return "SRSA";
            }
            if (Equals(monikerValue, WordRecognitionScoreMultiSyllabic.Moniker))
            {
                return "WRSM";
            }
            if (Equals(monikerValue, WordRecognitionScoreSingleSyllabic.Moniker))
            {
                return "WRSS";
            }
            if (Equals(monikerValue, UncomfortableListening.Moniker))
            {
                return "UCL";
            }
            if (Equals(monikerValue, MostComfortableListening.Moniker))
            {
                return "MCL";
            }

            // Strings that match no moniker, null included, are returned unchanged, so a short
            // code that equals no moniker passes through as it is.
            return monikerValue;
        }
    }
}
