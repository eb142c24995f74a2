using System.Collections.Generic;

namespace ShelbyConfigData.Queries
{
    /// <summary>
    /// Extension getters over the tone section of the audiometry protocol. The Range-dependent
    /// getters choose between the Full, High and Standard variants of a value.
    /// </summary>
    public static class AudiometryToneQueries
    {
        #region AudioTest/Tone
        
        /// <summary>
        /// Get the tone audiometry setting.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static ToneSettingsType GetToneSettings(this IxtadorAudConfiguration config)
        {
            // Throws when the tone settings are missing, so the value-type getters below that
            // dereference the result do not see null from this node.
            ProtocolErrorHandling.CheckError(config, AudiometryCommonQueries.GetAudTestProtocol(config)?.ToneSettings,
                "ToneSettingsType", true);
            // The protocol is resolved a second time; the value is returned as found.
            return AudiometryCommonQueries.GetAudTestProtocol(config)?.ToneSettings;
        }

        /// <summary>
        /// Get Tone channel 1 settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static ToneChannelDefaultsType GetToneCh1ChannelDefaultsType(this IxtadorAudConfiguration config)
        {
            return GetToneSettings(config)?.Ch1Default;
        }

        /// <summary>
        /// Get Tone channel 2 settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static ToneChannelDefaultsType GetToneCh2ChannelDefaultsType(this IxtadorAudConfiguration config)
        {
            return GetToneSettings(config)?.Ch2Default;
        }

        /// <summary>
        /// Get the input type for tone channel 1.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static InputType GetToneCh1Input(this IxtadorAudConfiguration config)
        {
            // A missing Ch1Default node throws NullReferenceException; only the tone settings node
            // itself is checked.
            return GetToneCh1ChannelDefaultsType(config).Input;
        }

        /// <summary>
        /// Get the input type for tone channel 2.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static InputType GetToneCh2Input(this IxtadorAudConfiguration config)
        {
            return GetToneCh2ChannelDefaultsType(config).Input;
        }

        /// <summary>
        /// Get the Tone Ch1 level db.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public static int GetToneCh1Level(this IxtadorAudConfiguration config, RangeType range)
        {
            // Any value other than Full or High falls to the standard level, including Standard
            // itself and out-of-range casts such as (RangeType)7.
            switch (range)
            {
                case RangeType.Full:
                    return GetToneSettings(config).Ch1Default.FullHzLevel;
                case RangeType.High:
                    return GetToneSettings(config).Ch1Default.HighHzLevel;
                default:
                    return GetToneSettings(config).Ch1Default.StandardHzLevel;
            }
        }

        /// <summary>
        /// Get the Tone Ch2 level db.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public static int GetToneCh2Level(this IxtadorAudConfiguration config, RangeType range)
        {
            // Same mapping as channel 1: values that are neither Full nor High read
            // StandardHzLevel.
            switch (range)
            {
                case RangeType.Full:
                    return GetToneSettings(config).Ch2Default.FullHzLevel;
                case RangeType.High:
                    return GetToneSettings(config).Ch2Default.HighHzLevel;
                default:
                    return GetToneSettings(config).Ch2Default.StandardHzLevel;
            }
        }

        /// <summary>
        /// Get the tone start frequency.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public static int GetToneStartFrequency(this IxtadorAudConfiguration config, RangeType range)
        {
            // For example, High returns StartFrequency.HighHz; Standard or any unlisted value
            // returns StandardHz. A missing StartFrequency node throws.
            switch (range)
            {
                case RangeType.Full:
                    return GetToneSettings(config).StartFrequency.FullHz;
                case RangeType.High:
                    return GetToneSettings(config).StartFrequency.HighHz;
                default:
                    return GetToneSettings(config).StartFrequency.StandardHz;
            }
        }

        /// <summary>
        /// Get the tone view mode.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static ToneViewModeType GetToneViewMode(this IxtadorAudConfiguration config)
        {
            return GetToneSettings(config).ViewMode;
        }

        /// <summary>
        /// Is Mask / Unmask can cohabit on PTA Trace?
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool AllowMaskedUnmaskedCohabit(this IxtadorAudConfiguration config)
        {
            return GetToneSettings(config).AllowMaskedUnmaskedCohabit;
        }

        /// <summary>
        /// Get tone Db step.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static int GetToneDbStep(this IxtadorAudConfiguration config)
        {
            return GetToneSettings(config).dBStep;
        }

        /// <summary>
        /// Get tone frequency range.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static RangeType GetToneFreqRange(this IxtadorAudConfiguration config)
        {
            return GetToneSettings(config).Range;
        }

        /// <summary>
        /// Get the default signal settings.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static ToneSettingsTypeDefaultSignal GetToneDefaultSignalType(this IxtadorAudConfiguration config)
        {
            // Null when DefaultSignal is absent; the tone settings themselves are guaranteed by
            // the check above.
            return GetToneSettings(config)?.DefaultSignal;
        }

        /// <summary>
        /// Gets the pure tone audiometry air conduction frequency list.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static IEnumerable<int> GetTonePtaAcFrequencies(this IxtadorAudConfiguration config)
        {
            return GetToneSettings(config)?.PtaAcFrequencies;
        }

        /// <summary>
        /// Gets the pure tone audiometry bone conduction frequency list.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static IEnumerable<int> GetTonePtaBcFrequencies(this IxtadorAudConfiguration config)
        {
            return GetToneSettings(config)?.PtaBcFrequencies;
        }

        /// <summary>
        /// Get the auto frequency type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static AutoFrequencyType GetToneAutoFrequencyType(this IxtadorAudConfiguration config)
        {
            return GetToneSettings(config)?.AutoFrequency;
        }

        /// <summary>
        /// Is auto Hz logic on?
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool IsToneAutoHzEnabled(this IxtadorAudConfiguration config)
        {
            // A missing AutoFrequency node throws here, while GetToneAutoFreqList returns null for
            // the same configuration.
            return GetToneAutoFrequencyType(config).DoAutoFreq;
        }

        /// <summary>
        /// Get the auto frequency list.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static IEnumerable<int> GetToneAutoFreqList(this IxtadorAudConfiguration config)
        {
            return GetToneAutoFrequencyType(config)?.AutoFrequencyList;
        }
        #endregion
    }
}
