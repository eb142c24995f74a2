/*
 * Plain settings class with no logic. XmlSerializer maps each public property to a child element
 * named after the property, unless an attribute changes it.
 */
using System.Xml.Serialization;

namespace ShelbyConfigData
{
    /// <summary>
    /// Speech audiometry settings of the protocol.
    /// </summary>
    public class SpeechSettingsType
    {
        public SpeechChannelDefaultsType Ch1Default { get; set; }

        public SpeechChannelDefaultsType Ch2Default { get; set; }

        public SpeechSettingsTypeSpeechWaveSettings SpeechWaveSettings { get; set; }

        /// <summary>
        /// Each favorite is written as a Favorite element inside the WordListFavorites element
        /// instead of under its type name.
        /// </summary>
        [XmlArrayItem("Favorite")]
        public SpeechFavoriteTypeFavorite[] WordListFavorites { get; set; }

        public SpeechSettingsTypeNormCurves NormCurves { get; set; }

        public string[] ExternalCd { get; set; }

        public SpeechViewModeType ViewMode { get; set; }

        public int dBStep { get; set; }

        public SpeechSource Source { get; set; }

        public SpeechFilterModeType FilterMode { get; set; }

        public SpeechTestType2 TestType { get; set; }

        public bool AutoAdvanceOnScore { get; set; }

        public bool AutoAdvanceWordList { get; set; }
    }
}
