using System.Collections.Generic;

namespace ShelbyConfigData.Queries
{
    /// <summary>
    /// Extension getters over the speech section of the audiometry protocol. Each call walks the
    /// configuration again, and nothing is cached.
    /// </summary>
    public static class AudiometrySpeechQueries
    {
        #region AudioTest/Speech
        /// <summary>
        /// Get the speech audiometry settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechSettingsType GetSpeechSetting(this IxtadorAudConfiguration config)
        {
            // Throws a configuration error when the protocol lacks a ToneSettings node; a missing
            // SpeechSettings node instead makes the next line return null.
            ProtocolErrorHandling.CheckError(config, AudiometryCommonQueries.GetAudTestProtocol(config)?.ToneSettings,
                "ToneSettingsType", true);
            // The protocol is looked up again here, and a null protocol yields null rather than an
            // exception.
            return AudiometryCommonQueries.GetAudTestProtocol(config)?.SpeechSettings;
        }

        /// <summary>
        /// Get the speech channel 1 default settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechChannelDefaultsType GetSpeechChannel1DefaultType(this IxtadorAudConfiguration config)
        {
            // Null when the speech settings or the channel 1 node is absent, so callers must check
            // before dereferencing.
            return GetSpeechSetting(config)?.Ch1Default;
        }

        /// <summary>
        /// Get the speech channel 2 default settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechChannelDefaultsType GetSpeechChannel2DefaultType(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config)?.Ch2Default;
        }

        /// <summary>
        /// Get the input type for speech channel 1.
        /// </summary>
        /// <param name="config"></param>
        public static InputType GetSpeechCh1Input(this IxtadorAudConfiguration config)
        {
            // There is no null propagation here, so a missing Ch1Default node throws
            // NullReferenceException instead of returning a default input.
            return GetSpeechChannel1DefaultType(config).Input;
        }

        /// <summary>
        /// Get the input type for speech channel 2.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static InputType GetSpeechCh2Input(this IxtadorAudConfiguration config)
        {
            // As for channel 1, a missing Ch2Default node throws NullReferenceException here.
            return GetSpeechChannel2DefaultType(config).Input;
        }

        /// <summary>
        /// Get the speech channel1 level db.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static int GetSpeechCh1Level(this IxtadorAudConfiguration config)
        {
            // Level is a value type, so an absent channel node cannot map to a neutral level and
            // throws instead.
            return GetSpeechChannel1DefaultType(config).Level;
        }

        /// <summary>
        /// Get the speech channel2 level db.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static int GetSpeechCh2Level(this IxtadorAudConfiguration config)
        {
            return GetSpeechChannel2DefaultType(config).Level;
        }

        /// <summary>
        /// Get the speech wave settings type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechSettingsTypeSpeechWaveSettings GetSpeechSpeechWaveSettings(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config)?.SpeechWaveSettings;
        }

        /// <summary>
        /// Get the Speech word limit settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static string GetSpeechSpeechWordLimitSettings(this IxtadorAudConfiguration config)
        {
            // Reads SpeechWordLimits, which is a separate field from SpeechWordLimit below. It is
            // null if the speech settings or the wave settings are missing.
            return GetSpeechSetting(config)?.SpeechWaveSettings?.SpeechWordLimits;
        }

        /// <summary>
        /// Get the Speech Word Limit.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static string GetSpeechSpeechWordLimit(this IxtadorAudConfiguration config)
        {
            // Singular SpeechWordLimit, held as a string; it is null when any enclosing node is
            // missing.
            return GetSpeechSetting(config)?.SpeechWaveSettings?.SpeechWordLimit;
        }

        /// <summary>
        /// Get the speech play mode type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechPlayModeType GetSpeechPlayModeType(this IxtadorAudConfiguration config)
        {
            // A missing SpeechWaveSettings node throws here, while GetSpeechSpeechWaveSettings
            // itself only returns null.
            return GetSpeechSpeechWaveSettings(config).Mode;
        }

        /// <summary>
        /// Get the speech wait for answer in second.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static int GetSpeechWaitForAnswerInSecond(this IxtadorAudConfiguration config)
        {
            // Integer division truncates toward zero, so 2500 ms gives 2 s and any value under
            // 1000 ms gives 0.
            return  GetSpeechSpeechWaveSettings(config).MsWaitForAnswer / 1000;
        }

        /// <summary>
        /// Get the speech favorite list
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static IEnumerable<SpeechFavoriteTypeFavorite> GetSpeechFavoriteList(this IxtadorAudConfiguration config)
        {
            // Null, not an empty sequence, when the speech settings are absent.
            return GetSpeechSetting(config)?.WordListFavorites;
        }

        /// <summary>
        /// Get the speech norm curves.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechSettingsTypeNormCurves GetSpeechNormCurves(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config)?.NormCurves;
        }

        /// <summary>
        /// Get external CD names list.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetSpeechExternalCDNames(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config)?.ExternalCd;
        }

        /// <summary>
        /// Get the speech view mode
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechViewModeType GetSpeechViewMode(this IxtadorAudConfiguration config)
        {
            // This and the following value-type getters use plain member access, so absent speech
            // settings throw NullReferenceException.
            return GetSpeechSetting(config).ViewMode;
        }

        /// <summary>
        /// Get the speech Db step.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static int GetSpeechDbStep(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config).dBStep;
        }

        /// <summary>
        /// Get the speech source.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechSource GetSpeechSource(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config).Source;
        }

        /// <summary>
        /// Get the speech filter mode type for speech word list.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechFilterModeType GetSpeechFilterMode(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config).FilterMode;
        }

        /// <summary>
        /// Get the speech test type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SpeechTestType2 GetSpeechTestType(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config).TestType;
        }

        /// <summary>
        /// Is auto advance feature on when score?
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool IsSpeechAutoAdvanceOnScore(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config).AutoAdvanceOnScore;
        }

        /// <summary>
        /// Is auto advance feature on for word list?
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool IsSpeechAutoAdvanceWordList(this IxtadorAudConfiguration config)
        {
            return GetSpeechSetting(config).AutoAdvanceWordList;
        }
        #endregion
    }
}
