using System;
using EvnoVik;

namespace SuiteDataConverter
{
    /// <summary>
    /// Helper methods to assist with converting string objects to Shelby Enumerators
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Returns the declared member name of the value, or null when the value matches no named
        /// member of TEnum.
        /// </summary>
        public static String GetNameString<TEnum>(this TEnum suiteEnum)
        {
            return System.Enum.GetName(typeof(TEnum), suiteEnum);
        }
        /// <summary>
        /// Converts Session Assessment Type to the Equivalent Shelby AudTestType
        /// enumerator
        /// </summary>
        /// <param name="suiteTType">SessionAssessmentType</param>
        /// <returns>AudTestType</returns>
        public static AudTestType ToShelbyAudTestType(this SuiteMeasurementType suiteTType)
        {
            AudTestType shelbyTType = AudTestType.hl;

            switch (suiteTType)
            {
                case SuiteMeasurementType.HearingLevel:
                case SuiteMeasurementType.HearingLevelBoundRouting:
                    shelbyTType = AudTestType.hl;
                    break;
                case SuiteMeasurementType.MostComfortableLevel:
                case SuiteMeasurementType.MostComfortableLevelBoundRouting:
                    shelbyTType = AudTestType.mcl;
                    break;
                case SuiteMeasurementType.UncomfortableLevel:
                case SuiteMeasurementType.UncomfortableLevelBoundRouting:
                    shelbyTType = AudTestType.ucl;
                    break;
                case SuiteMeasurementType.Tinnitus:
                case SuiteMeasurementType.TinnitusBoundRouting:
                    shelbyTType = AudTestType.tinn;
                    break;
            }

            return shelbyTType;
        }

        /// <summary>
        /// Converts Ear to the Equivalent Shelby Ear Side
        /// enumerator
        /// </summary>
        /// <param name="suiteEar">Ear</param>
        /// <returns>EarSide</returns>
        public static EarSide ToShelbyEarSide(this SuiteEar suiteEar)
        {
            EarSide shelbyEarSide = EarSide.Right;
            switch (suiteEar)
            {
                case SuiteEar.Both:
                    shelbyEarSide = EarSide.Both;
                    break;
                case SuiteEar.Left:
                    shelbyEarSide = EarSide.Left;
                    break;
                default:
                    shelbyEarSide = EarSide.Right;
                    break;
            }

            return shelbyEarSide;
        }

        /// <summary>
        /// Converts SignalType to the Equivalent Shelby SignalType Device
        /// enumerator
        /// </summary>
        /// <param name="suiteSType">SignalType</param>
        /// <returns>SignalType</returns>
        public static SignalTypeDevice ToShelbySignalTypeDevice(this SuiteSignalType suiteSType, out bool isWarbleTone)
        {
            SignalTypeDevice shelbySType = SignalTypeDevice.Tone;
            // Cleared before the switch so every non-warble input, including the default branch,
            // reports false.
            isWarbleTone = false;

            switch (suiteSType)
            {
                case SuiteSignalType.Tone:
                    shelbySType = SignalTypeDevice.Tone;
                    break;
                case SuiteSignalType.WarbleTone:
                    shelbySType = SignalTypeDevice.Tone;
                    isWarbleTone = true;
                    break;
                case SuiteSignalType.Mic:
                    shelbySType = SignalTypeDevice.Microphone;
                    break;
                // External inputs A and B and the compact disc source all collapse to Equipment,
                // so the original source cannot be recovered from the result.
                case SuiteSignalType.ExtA:
                case SuiteSignalType.ExtB:
                case SuiteSignalType.CompactDisc:
                    shelbySType = SignalTypeDevice.Equipment;
                    break;
                case SuiteSignalType.Recorded:
                    shelbySType = SignalTypeDevice.Recorded;
                    break;
                case SuiteSignalType.NarrowbandNoise:
                    shelbySType = SignalTypeDevice.Narrowband;
                    break;
                case SuiteSignalType.PedNoise:
                    shelbySType = SignalTypeDevice.Ped;
                    break;
                case SuiteSignalType.SpeechNoise:
                    shelbySType = SignalTypeDevice.Speech;
                    break;
                case SuiteSignalType.WhiteNoise:
                    shelbySType = SignalTypeDevice.White;
                    break;
                case SuiteSignalType.TenNoise:
                    shelbySType = SignalTypeDevice.Ten;
                    break;
                // Unlisted signal types become None, unlike the Tone value the method starts with.
                default:
                    shelbySType = SignalTypeDevice.None;
                    break;
            }

            return shelbySType;
        }

        /// <summary>
        /// Any conduction type without a case keeps the Air default set below, so an unmapped value
        /// silently becomes Air rather than failing.
        /// </summary>
        public static SignalOutputTypeDevice ToShelbySignalOutputTypeDevice(this SuiteConductionType suiteConductType)
            {
                SignalOutputTypeDevice shelbyConductType = SignalOutputTypeDevice.Air;
                switch (suiteConductType)
                {
                    case SuiteConductionType.Air:
                        shelbyConductType = SignalOutputTypeDevice.Air;
                        break;
                    case SuiteConductionType.Bone:
                        shelbyConductType = SignalOutputTypeDevice.Bone;
                        break;
                    case SuiteConductionType.Forehead:
                        shelbyConductType = SignalOutputTypeDevice.Forehead;
                        break;
                    case SuiteConductionType.SoundField:
                        shelbyConductType = SignalOutputTypeDevice.SoundField;
                        break;
                }

                return shelbyConductType;
            }

        /// <summary>
        /// Aided and HearingAid both become Aided; every other value, including ones added later,
        /// is treated as Unaided.
        /// </summary>
        public static HearingConditionDevice ToShelbyHearingConditionDevice(this SuiteAssist suiteAssist)
        {
            HearingConditionDevice shelByAssist = HearingConditionDevice.Unaided;
            switch (suiteAssist)
            {
                case SuiteAssist.Aided:
                case SuiteAssist.HearingAid:
                    shelByAssist = HearingConditionDevice.Aided;
                    break;
                case SuiteAssist.CochlearImplant:
                    shelByAssist = HearingConditionDevice.CochlearImplant;
                    break;
                default:
                    shelByAssist = HearingConditionDevice.Unaided;
                    break;
            }

            return shelByAssist;
        }

        /// <summary>
        /// Only NoResponse and NotTested are carried over; every other completion status is
        /// recorded as a valid point.
        /// </summary>
        public static PointStatus ToShelbyPointStatus(this SuiteCompletionStatus suiteStatus)
        {
            PointStatus shelbyStatus = PointStatus.Valid;
            switch (suiteStatus)
            {
                case SuiteCompletionStatus.NoResponse:
                    shelbyStatus = PointStatus.NoResponse;
                    break;
                case SuiteCompletionStatus.NotTested:
                    shelbyStatus = PointStatus.NotTested;
                    break;
                default:
                    shelbyStatus = PointStatus.Valid;
                    break;
            }

            return shelbyStatus;
        }

        /// <summary>
        /// Any symbol set without an explicit case falls back to USA.
        /// </summary>
        public static AudSessionAudSettingsSymbolSet ToShelbyAudSessionAudSettingsSymbolSet(this SuiteSymbolSets suiteSymbolSets)
        {
            AudSessionAudSettingsSymbolSet shelbySymbolSets = AudSessionAudSettingsSymbolSet.USA;
            switch (suiteSymbolSets)
            {
                case SuiteSymbolSets.Australia:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.AUST;
                    break;
                case SuiteSymbolSets.China:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.CHINA;
                    break;
                case SuiteSymbolSets.HongKong:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.HK;
                    break;
                case SuiteSymbolSets.UK:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.UK;
                    break;
                case SuiteSymbolSets.Israel:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.ISRL;
                    break;
                default:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.USA;
                    break;
            }

            return shelbySymbolSets;
        }

        /// <summary>
        /// Unknown maps to Unknown, while values outside the listed cases map to NotReported, so
        /// the two outcomes stay distinct.
        /// </summary>
        public static GenderType ToShelbyGenderType(this SuiteGender suiteGender)
        {
            GenderType shelbyGender = GenderType.NotReported;
            switch (suiteGender)
            {
                case SuiteGender.Male:
                    shelbyGender = GenderType.Male;
                    break;
                case SuiteGender.Female:
                    shelbyGender = GenderType.Female;
                    break;
                case SuiteGender.Unknown:
                    shelbyGender = GenderType.Unknown;
                    break;
                default:
                    shelbyGender = GenderType.NotReported;
                    break;
            }

            return shelbyGender;
        }

        /// <summary>
        /// The three WRS variants all become Speech and both SRS variants become Quicksin; anything
        /// else yields NotSet.
        /// </summary>
        public static SpeechTestType ToShelbySpeechTestType(this SuiteSpeechMeasurement suiteSpMeasurement)
        {
            switch (suiteSpMeasurement)
            {
                case SuiteSpeechMeasurement.MCL:
                    return SpeechTestType.Mcl;
                case SuiteSpeechMeasurement.UCL:
                    return SpeechTestType.Ucl;
                case SuiteSpeechMeasurement.SDT:
                    return SpeechTestType.Sdt;
                case SuiteSpeechMeasurement.SRT:
                    return SpeechTestType.Srt;
                case SuiteSpeechMeasurement.WRS:
                case SuiteSpeechMeasurement.WRSM:
                case SuiteSpeechMeasurement.WRSS:
                    return SpeechTestType.Speech;
                case SuiteSpeechMeasurement.SRS:
                case SuiteSpeechMeasurement.SRSA:
                    return SpeechTestType.Quicksin;
                default:
                    return SpeechTestType.NotSet;
            }
        }

        /// <summary>
        /// suiteSyllabic is only read for Words: Monosyllables gives Monosyllables and every other
        /// syllabic value gives Disyllables. Any material other than Numbers, Sentences or Words is
        /// treated as Spondees.
        /// </summary>
        public static SpeechType ToShelbySpeechType(this SuiteSpeechMaterial suiteSpeechMaterial, SuiteSyllabic suiteSyllabic)
        {
            switch (suiteSpeechMaterial)
            {
                case SuiteSpeechMaterial.Numbers:
                    return SpeechType.Numbers;
                case SuiteSpeechMaterial.Sentences:
                    return SpeechType.Sentences;
                case SuiteSpeechMaterial.Words:
                    if (suiteSyllabic == SuiteSyllabic.Monosyllables)
                        return SpeechType.Monosyllables;
                    else
                        return SpeechType.Disyllables;
                default:
                    return SpeechType.Spondees;
            }
        }

        /// <summary>
        /// Only meaningful when the speech test maps to Quicksin; unlisted sentence types return
        /// NotSet.
        /// </summary>
        public static QuicksinSentenceType ToShelbySentenceType(this SuiteSentenceType suiteSentenceType)
        {
            switch (suiteSentenceType)
            {
                case SuiteSentenceType.Basic:
                    return QuicksinSentenceType.Bkb;
                case SuiteSentenceType.Hfe:
                    return QuicksinSentenceType.Hft;
                case SuiteSentenceType.HfeLp:
                    return QuicksinSentenceType.HftLp;
                default:
                    return QuicksinSentenceType.NotSet;
            }
        }

        /// <summary>
        /// Unlisted age groups return Unknown rather than a guessed group.
        /// </summary>
        public static BkbSinDataAgeGroup ToShelbyBkbSinDataAgeGroup(this SuiteAgeGroup suiteAgeGroup)
        {
            switch (suiteAgeGroup)
            {
                case SuiteAgeGroup.Child56:
                    return BkbSinDataAgeGroup.Child5_6Years;
                case SuiteAgeGroup.Child710:
                    return BkbSinDataAgeGroup.Child7_10Years;
                case SuiteAgeGroup.Child1018:
                    return BkbSinDataAgeGroup.Child10_18Years;
                case SuiteAgeGroup.Adult:
                    return BkbSinDataAgeGroup.Adult;
                default:
                    return BkbSinDataAgeGroup.Unknown;
            }
        }

        /// <summary>
        /// Anything other than Negative or Positive is reported as None.
        /// </summary>
        public static StengerType ToShelbyStengerType(this SuiteStenger suiteStenger)
        {
            switch (suiteStenger)
            {
                case SuiteStenger.Negative:
                    return StengerType.Negative;
                case SuiteStenger.Positive:
                    return StengerType.Positive;
                default:
                    return StengerType.None;
            }
        }

        /// <summary>
        /// Reverse of ToShelbySignalOutputTypeDevice, but not a strict inverse: Earphone and any
        /// unlisted output type both come back as Air, so a round trip through this pair cannot
        /// tell Earphone from Air.
        /// </summary>
        public static SuiteConductionType ToSuiteConductionType(this SignalOutputTypeDevice shelbyConductionType)
        {
            switch (shelbyConductionType)
            {
                case SignalOutputTypeDevice.Air:
                case SignalOutputTypeDevice.Earphone:
                    return SuiteConductionType.Air;
                case SignalOutputTypeDevice.Bone:
                    return SuiteConductionType.Bone;
                case SignalOutputTypeDevice.Forehead:
                    return SuiteConductionType.Forehead;
                case SignalOutputTypeDevice.SoundField:
                    return SuiteConductionType.SoundField;
                default:
                    return SuiteConductionType.Air;
            }
        }
    }
}
