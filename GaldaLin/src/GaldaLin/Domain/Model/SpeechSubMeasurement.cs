/*
 * Defines three sub-measurements with fixed short monikers HL, MCL and UCL and localized display
 * labels; HearingLevel, the first created, is the default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class SpeechSubMeasurement : Enumeration<SpeechSubMeasurement>
    {
        #region Public Properties

        public static readonly SpeechSubMeasurement HearingLevel;

        public static readonly SpeechSubMeasurement MostComfortableListeningLevel;

        public static readonly SpeechSubMeasurement UncomfortableLoudnessLevel;

        #endregion

        #region Constructors

        static SpeechSubMeasurement()
        {
            HearingLevel = new SpeechSubMeasurement("HL", Resources.HearingLevel);
            // MCL and UCL are the same strings that SpeechMeasurement.GetEnglishMoniker returns
            // for its two listening values, yet these remain instances of a separate type.
            MostComfortableListeningLevel = new SpeechSubMeasurement("MCL", Resources.MostComfortableListeningLevel);
            UncomfortableLoudnessLevel = new SpeechSubMeasurement("UCL", Resources.UncomfortableLoudnessLevel);

            DefaultValue = HearingLevel;
        }

        private SpeechSubMeasurement(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        #endregion
    }
}
