/*
 * Wraps one measured speech point together with its test and its measurement conditions. From
 * these, the constructor derives a grouping key and a plot symbol index once. The key joins SRT,
 * MCL and UCL points that share ear side, output device, hearing condition and masking, and gives
 * each SRS or WRS point its own key. The symbol index is chosen through SymbolType from the test
 * type, output device, ear side, masking and point status. Static comparers order points by date
 * or stimulus level for List.Sort.
 */
using System;

namespace EvnoVik.TestData.Speech
{
    public class SpeechAudiogramDataItem
    {
        /// <summary>
        /// Rejects null arguments, then assigns the records before computing LevelTestKey and
        /// SymbolIndex, because both read them. IsBlackSF also reads SpeechPointsRecord, so moving
        /// the last two assignments up would throw a NullReferenceException.
        /// </summary>
        public SpeechAudiogramDataItem(SpeechDataSpeechTest test, SpeechMeasConditionsRecord conditions, SpeechPointsRecord speechRecord)
        {
            if (test == null)
            {
                throw new ArgumentNullException(nameof(test));
            }
            if (conditions == null)
            {
                throw new ArgumentNullException(nameof(conditions));
            }
            if (speechRecord == null)
            {
                throw new ArgumentNullException(nameof(speechRecord));
            }

            SpeechDataSpeechTest = test;
            SpeechMeasConditionsRecord = conditions;
            SpeechTestType = test.TestType;
            SpeechPointsRecord = speechRecord;
            LevelTestKey = GenerateLevelTestKey();
            SymbolIndex = GenerateSymbolForDataPoint();
        }

        public SpeechTestType SpeechTestType { get; }

        public string LevelTestKey { get; }

        /// <summary>
        /// String.Replace swaps every occurrence of this point's ear-side name, so
        /// SRT_Left_PhoneInsert_... becomes SRT_Right_PhoneInsert_... A key that does not contain
        /// the ear-side name, such as the empty key of other test types, comes back unchanged.
        /// </summary>
        public string RightBlackLevelTestKey => this.LevelTestKey.Replace(this.EarSide.ToString(), EvnoVik.EarSide.Right.ToString());

        public string LeftBlackLevelTestKey => this.LevelTestKey.Replace(this.EarSide.ToString(), EvnoVik.EarSide.Left.ToString());

        public string BothBlackLevelTestKey => this.LevelTestKey.Replace(this.EarSide.ToString(), EvnoVik.EarSide.Both.ToString());

        public SpeechDataSpeechTest SpeechDataSpeechTest { get; }

        public SpeechMeasConditionsRecord SpeechMeasConditionsRecord { get; }

        public SpeechPointsRecord SpeechPointsRecord { get; }

        public EarSide EarSide => this.SpeechMeasConditionsRecord.EarSide;

        public int SymbolIndex { get; }

        /// <summary>
        /// True only for a free-field stimulus with no masking signal type. Even then, the ear side
        /// must be the enum's default value or the point status must be Normal or NoResponse.
        /// </summary>
        public bool IsBlackSF => (this.SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.FreeField) &&
                                 (this.SpeechMeasConditionsRecord.MaskingSignalTypeSpecified == false) &&
                                 (this.EarSide == default(EvnoVik.EarSide) || this.SpeechPointsRecord.SpeechPointStatus == PointStatus.Normal || this.SpeechPointsRecord.SpeechPointStatus == PointStatus.NoResponse);

        public static int CompareDates(SpeechAudiogramDataItem x, SpeechAudiogramDataItem y)
        {
            return DateTime.Compare(x.SpeechPointsRecord.CreateDate, y.SpeechPointsRecord.CreateDate);
        }
        /// <summary>
        /// Higher stimulus levels sort first. Equal levels compare as 0 with no date tie-break, so
        /// the unstable List.Sort may leave such points in any order.
        /// GenericSpeechCurveItem.AddDataItem sorts with this comparer after every insert.
        /// </summary>
        public static int CompareStimulusLevelDecreasing(SpeechAudiogramDataItem x, SpeechAudiogramDataItem y)
        {
            if (x.SpeechPointsRecord.StimulusLevel < y.SpeechPointsRecord.StimulusLevel)
            {
                return 1;
            }

            if (x.SpeechPointsRecord.StimulusLevel > y.SpeechPointsRecord.StimulusLevel)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Lower stimulus levels sort first, and equal levels fall back to CreateDate, earliest
        /// first.
        /// </summary>
        public static int CompareStimulusLevelIncreasing(SpeechAudiogramDataItem x, SpeechAudiogramDataItem y)
        {
            if (x.SpeechPointsRecord.StimulusLevel < y.SpeechPointsRecord.StimulusLevel)
            {
                return -1;
            }

            return x.SpeechPointsRecord.StimulusLevel > y.SpeechPointsRecord.StimulusLevel ? 1 : DateTime.Compare(x.SpeechPointsRecord.CreateDate, y.SpeechPointsRecord.CreateDate);
        }

        /// <summary>
        /// SRT, MCL and UCL keys join test type, ear side, output device, the colored suffix,
        /// hearing condition and the masking flag. Air conductor and insert phone are both written
        /// as PhoneInsert, so they share a key. For example, an unmasked left-ear SRT through an
        /// insert phone gives SRT_Left_PhoneInsert_, then the hearing condition, then _False. SRS
        /// and WRS keys use the condition GUID, level and score instead. Other test types get an
        /// empty key.
        /// </summary>
        private string GenerateLevelTestKey()
        {
            string outputDevice;
            // Only free-field points that are not IsBlackSF get the suffix, for example a
            // free-field point with a masking signal type.
            string colored = this.SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && !IsBlackSF ? "_Colored" : string.Empty;
            switch (this.SpeechTestType)
            {
                case SpeechTestType.SRT:
                    outputDevice = (this.SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                                    this.SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
                                      ? "PhoneInsert"
                                      : $"{this.SpeechMeasConditionsRecord.StimulusSignalOutput}";

                    return
                        $"SRT_{this.EarSide}_{outputDevice}{colored}_{this.SpeechMeasConditionsRecord.HearingCondition}_{this.SpeechMeasConditionsRecord.MaskingSignalTypeSpecified}";

                case SpeechTestType.MCL:
                    outputDevice = (this.SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                                    this.SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
                                      ? "PhoneInsert"
                                      : $"{this.SpeechMeasConditionsRecord.StimulusSignalOutput}";

                    return
                        $"MCL_{this.EarSide}_{outputDevice}{colored}_{this.SpeechMeasConditionsRecord.HearingCondition}_{this.SpeechMeasConditionsRecord.MaskingSignalTypeSpecified}";


                case SpeechTestType.UCL:
                    outputDevice = (this.SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                                    this.SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
                                       ? "PhoneInsert"
                                       : $"{this.SpeechMeasConditionsRecord.StimulusSignalOutput}";

                    return
                        $"UCL_{this.EarSide}_{outputDevice}{colored}_{this.SpeechMeasConditionsRecord.HearingCondition}_{this.SpeechMeasConditionsRecord.MaskingSignalTypeSpecified}";

                case SpeechTestType.SRS:
                    return
                        $"SRS_{this.SpeechMeasConditionsRecord.GUID}_{this.SpeechPointsRecord.StimulusLevel}_{this.SpeechPointsRecord.ScorePercent}{colored}";

                case SpeechTestType.WRS:
                    return
                        $"WRS_{this.SpeechMeasConditionsRecord.GUID}_{this.SpeechPointsRecord.StimulusLevel}_{this.SpeechPointsRecord.ScorePercent}{colored}";

                default:
                    return string.Empty;

            }
        }

        /// <summary>
        /// SRT, WRS and SRS choose a symbol by output device. MCL and UCL pass SymbolType whether
        /// the ear side is Both and whether the stimulus is free field. Any other test type gets
        /// -1.
        /// </summary>
        private int GenerateSymbolForDataPoint()
        {
            bool isSoundField = this.SpeechMeasConditionsRecord.StimulusSignalOutput == SignalOutputTypeDevice.FreeField;
            switch (this.SpeechTestType)
            {
                case SpeechTestType.SRT:
                case SpeechTestType.WRS:
                case SpeechTestType.SRS:
                    return GetSymbolForDataPoint();

                case SpeechTestType.MCL:
                    return SymbolType.GetMclImageIndex(this.EarSide, this.EarSide == EvnoVik.EarSide.Both, isSoundField, this.SpeechPointsRecord.SpeechPointStatus);

                case SpeechTestType.UCL:
                    return SymbolType.GetUclImageIndex(this.EarSide, this.EarSide == EvnoVik.EarSide.Both, isSoundField, this.SpeechPointsRecord.SpeechPointStatus);

                default:
                    return -1;
            }
        }
    
        /// <summary>
        /// Air conductor and insert phone share one symbol set. The conductor outputs pass only
        /// whether the point had no response, while free field passes the full status. Masking here
        /// comes from MaskingSignalOutputSpecified, not from the MaskingSignalTypeSpecified used by
        /// IsBlackSF. Unlisted outputs give -1.
        /// </summary>
        private int GetSymbolForDataPoint()
        {
            SpeechMeasConditionsRecord scr = this.SpeechMeasConditionsRecord;
            switch (scr.StimulusSignalOutput)
            {
                case SignalOutputTypeDevice.AirConductor:
                case SignalOutputTypeDevice.InsertPhone:
                    return SymbolType.GetACImageIndex(this.EarSide, scr.MaskingSignalOutputSpecified, this.EarSide == EvnoVik.EarSide.Both, this.SpeechPointsRecord.SpeechPointStatus == PointStatus.NoResponse);
                case SignalOutputTypeDevice.BoneConductor:
                    return SymbolType.GetBCImageIndex(this.EarSide, scr.MaskingSignalOutputSpecified, this.SpeechPointsRecord.SpeechPointStatus == PointStatus.NoResponse);
                case SignalOutputTypeDevice.FreeField:
                    // Aided is checked first, then cochlear implant. Any other hearing condition
                    // uses the plain free-field symbol, which is the only one of the three that
                    // takes the masking flag.
                    return scr.HearingCondition == HearingConditionDevice.Aided ?
                                       SymbolType.GetFFAidedImageIndex(this.EarSide, this.EarSide == EvnoVik.EarSide.Both, this.SpeechPointsRecord.SpeechPointStatus) :
                                       scr.HearingCondition == HearingConditionDevice.CochlearImplant ?
                                       SymbolType.GetFFCIImageIndex(this.EarSide, this.EarSide == EvnoVik.EarSide.Both, this.SpeechPointsRecord.SpeechPointStatus) :
                                       SymbolType.GetFFImageIndex(this.EarSide, scr.MaskingSignalOutputSpecified, this.EarSide == EvnoVik.EarSide.Both, this.SpeechPointsRecord.SpeechPointStatus);
                case SignalOutputTypeDevice.BoneConductorForehead:
                    return SymbolType.GetBCForeheadImageIndex(this.EarSide, scr.MaskingSignalOutputSpecified , this.SpeechPointsRecord.SpeechPointStatus == PointStatus.NoResponse);
                default:
                    return -1;
            }
        }
    }
}
