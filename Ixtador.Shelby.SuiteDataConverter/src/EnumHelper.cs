/*
 * Translates values from the Suite enumerations into the matching enumerations of the EvnoVik
 * namespace, with one mapping going the other way, from output device back to conduction type.
 * Every method is a static extension method built around a single switch, so callers write
 * value.ToShelbyX() and get the converted value back. The methods share no state and do not call
 * one another, so they can be used in any order. Values a switch does not list fall back to a
 * fixed default instead of throwing, so bad input is silently turned into a valid-looking value.
 * GetNameString is a generic helper that returns the declared name of any enum value.
 */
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
        /// TEnum has no constraint, so this extension appears on every type. Enum.GetName throws
        /// ArgumentException when TEnum is not an enum type. It returns null when the value matches
        /// no declared name, for example a cast integer such as (SuiteEar)99, so callers should not
        /// assume a non-null string.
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
            // HL is the fallback: any SuiteMeasurementType outside the eight listed cases is
            // reported as a hearing-level test.
            AudTestType shelbyTType = AudTestType.HL;

            switch (suiteTType)
            {
                // Each BoundRouting variant maps to the same test type as its plain counterpart,
                // so the routing distinction does not survive the conversion and cannot be rebuilt
                // from an AudTestType.
                case SuiteMeasurementType.HearingLevel:
                case SuiteMeasurementType.HearingLevelBoundRouting:
                    shelbyTType = AudTestType.HL;
                    break;
                case SuiteMeasurementType.MostComfortableLevel:
                case SuiteMeasurementType.MostComfortableLevelBoundRouting:
                    shelbyTType = AudTestType.MCL;
                    break;
                case SuiteMeasurementType.UncomfortableLevel:
                case SuiteMeasurementType.UncomfortableLevelBoundRouting:
                    shelbyTType = AudTestType.UCL;
                    break;
                case SuiteMeasurementType.Tinnitus:
                case SuiteMeasurementType.TinnitusBoundRouting:
                    shelbyTType = AudTestType.Tinn;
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
            // The initial Right is always overwritten, because the switch has a default branch.
            // Any value other than Both or Left, including an out-of-range cast integer, ends up
            // as Right.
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
            // PureTone here never reaches the caller, because the switch's default branch assigns
            // NoSignalApplied to every value the cases do not list.
            SignalTypeDevice shelbySType = SignalTypeDevice.PureTone;
            // An out parameter must be assigned on every path before the method returns. Setting
            // false first means only the WarbleTone case can turn it on.
            isWarbleTone = false;

            switch (suiteSType)
            {
                case SuiteSignalType.Tone:
                    shelbySType = SignalTypeDevice.PureTone;
                    break;
                // Tone and WarbleTone both yield PureTone. The out flag is the only thing that
                // tells them apart, so a caller that discards isWarbleTone cannot distinguish the
                // two.
                case SuiteSignalType.WarbleTone:
                    shelbySType = SignalTypeDevice.PureTone;
                    isWarbleTone = true;
                    break;
                case SuiteSignalType.Mic:
                    shelbySType = SignalTypeDevice.Microphone;
                    break;
                // External inputs A and B and the compact disc source all collapse to AuxiliarySignal,
                // so the original source cannot be recovered from the result.
                case SuiteSignalType.ExtA:
                case SuiteSignalType.ExtB:
                case SuiteSignalType.CompactDisc:
                    shelbySType = SignalTypeDevice.AuxiliarySignal;
                    break;
                case SuiteSignalType.Recorded:
                    shelbySType = SignalTypeDevice.Wavefile;
                    break;
                case SuiteSignalType.NarrowbandNoise:
                    shelbySType = SignalTypeDevice.NarrowBandNoise;
                    break;
                case SuiteSignalType.PedNoise:
                    shelbySType = SignalTypeDevice.PediatricNoise;
                    break;
                case SuiteSignalType.SpeechNoise:
                    shelbySType = SignalTypeDevice.SpeechNoise;
                    break;
                case SuiteSignalType.WhiteNoise:
                    shelbySType = SignalTypeDevice.WhiteNoise;
                    break;
                case SuiteSignalType.TenNoise:
                    shelbySType = SignalTypeDevice.TEN_Noise;
                    break;
                // Unlisted signal types become NoSignalApplied, unlike the PureTone value the method starts with.
                default:
                    shelbySType = SignalTypeDevice.NoSignalApplied;
                    break;
            }

            return shelbySType;
        }

        /// <summary>
        /// Any conduction type without a case keeps the Air default set below, so an unmapped value
        /// silently becomes AirConductor rather than failing.
        /// </summary>
        public static SignalOutputTypeDevice ToShelbySignalOutputTypeDevice(this SuiteConductionType suiteConductType)
            {
                SignalOutputTypeDevice shelbyConductType = SignalOutputTypeDevice.AirConductor;
                switch (suiteConductType)
                {
                    case SuiteConductionType.Air:
                        shelbyConductType = SignalOutputTypeDevice.AirConductor;
                        break;
                    case SuiteConductionType.Bone:
                        shelbyConductType = SignalOutputTypeDevice.BoneConductor;
                        break;
                    case SuiteConductionType.Forehead:
                        shelbyConductType = SignalOutputTypeDevice.BoneConductorForehead;
                        break;
                    // Air, Bone, Forehead and SoundField each map to a distinct device that
                    // ToSuiteConductionType maps straight back. For example, SoundField becomes
                    // FreeField and then SoundField again, so these four survive a round trip
                    // unchanged.
                    case SuiteConductionType.SoundField:
                        shelbyConductType = SignalOutputTypeDevice.FreeField;
                        break;
                }

                return shelbyConductType;
            }

        public static HearingConditionDevice ToShelbyHearingConditionDevice(this SuiteAssist suiteAssist)
        {
            // The switch has a default branch, so this initial value is always replaced. It does
            // not act as the effective fallback.
            HearingConditionDevice shelByAssist = HearingConditionDevice.Unaided;
            switch (suiteAssist)
            {
                // Aided and HearingAid collapse into a single Aided condition, so the result does
                // not show which of the two the source held.
                case SuiteAssist.Aided:
                case SuiteAssist.HearingAid:
                    shelByAssist = HearingConditionDevice.Aided;
                    break;
                case SuiteAssist.CochlearImplant:
                    shelByAssist = HearingConditionDevice.CochlearImplant;
                    break;
                // Every assist value other than the three listed cases, including undefined cast
                // integers, is reported as Unaided.
                default:
                    shelByAssist = HearingConditionDevice.Unaided;
                    break;
            }

            return shelByAssist;
        }

        public static PointStatus ToShelbyPointStatus(this SuiteCompletionStatus suiteStatus)
        {
            // Only NoResponse and NotTested get special statuses. Every other completion status,
            // defined or not, is treated as a Normal measured point.
            PointStatus shelbyStatus = PointStatus.Normal;
            switch (suiteStatus)
            {
                case SuiteCompletionStatus.NoResponse:
                    shelbyStatus = PointStatus.NoResponse;
                    break;
                case SuiteCompletionStatus.NotTested:
                    shelbyStatus = PointStatus.DidNotTest;
                    break;
                default:
                    shelbyStatus = PointStatus.Normal;
                    break;
            }

            return shelbyStatus;
        }

        public static AudSessionAudSettingsSymbolSet ToShelbyAudSessionAudSettingsSymbolSet(this SuiteSymbolSets suiteSymbolSets)
        {
            // USA is the fallback: any symbol set other than the five listed regions, including
            // undefined values, becomes USA.
            AudSessionAudSettingsSymbolSet shelbySymbolSets = AudSessionAudSettingsSymbolSet.USA;
            switch (suiteSymbolSets)
            {
                case SuiteSymbolSets.Australia:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.Australia;
                    break;
                case SuiteSymbolSets.China:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.China;
                    break;
                case SuiteSymbolSets.HongKong:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.HongKong;
                    break;
                case SuiteSymbolSets.UK:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.UK;
                    break;
                case SuiteSymbolSets.Israel:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.Israel;
                    break;
                default:
                    shelbySymbolSets = AudSessionAudSettingsSymbolSet.USA;
                    break;
            }

            return shelbySymbolSets;
        }

        /// <summary>
        /// Unknown maps to Unknown, while values outside the listed cases map to Unspecified, so
        /// the two outcomes stay distinct.
        /// </summary>
        public static GenderType ToShelbyGenderType(this SuiteGender suiteGender)
        {
            GenderType shelbyGender = GenderType.Unspecified;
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
                    shelbyGender = GenderType.Unspecified;
                    break;
            }

            return shelbyGender;
        }

        /// <summary>
        /// The three WRS variants all become WRS and both SRS variants become SRS; anything
        /// else yields UnKnown.
        /// </summary>
        public static SpeechTestType ToShelbySpeechTestType(this SuiteSpeechMeasurement suiteSpMeasurement)
        {
            // Each case returns directly, with no local variable, so the default branch is the
            // only path that produces UnKnown.
            switch (suiteSpMeasurement)
            {
                case SuiteSpeechMeasurement.MCL:
                    return SpeechTestType.MCL;
                case SuiteSpeechMeasurement.UCL:
                    return SpeechTestType.UCL;
                case SuiteSpeechMeasurement.SDT:
                    return SpeechTestType.SDT;
                case SuiteSpeechMeasurement.SRT:
                    return SpeechTestType.SRT;
                case SuiteSpeechMeasurement.WRS:
                case SuiteSpeechMeasurement.WRSM:
                case SuiteSpeechMeasurement.WRSS:
                    return SpeechTestType.WRS;
                case SuiteSpeechMeasurement.SRS:
                case SuiteSpeechMeasurement.SRSA:
                    return SpeechTestType.SRS;
                default:
                    return SpeechTestType.UnKnown;
            }
        }

        /// <summary>
        /// suiteSyllabic is only read for Words: Single gives MonoSyllabicWords and every other
        /// syllabic value gives MultiSyllabicWords. Any material other than Numbers, Sentences or Words is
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
                    // suiteSyllabic is only compared against Single. For example, Words with
                    // Single gives MonoSyllabicWords, and Words with any other syllabic value
                    // gives MultiSyllabicWords.
                    if (suiteSyllabic == SuiteSyllabic.Single)
                        return SpeechType.MonoSyllabicWords;
                    else
                        return SpeechType.MultiSyllabicWords;
                // Numbers, Sentences and Words are the only materials that escape this branch. Any
                // other material, including undefined cast integers, is reported as Spondees
                // rather than as an unknown type.
                default:
                    return SpeechType.Spondees;
            }
        }

        /// <summary>
        /// Only meaningful when the speech test maps to SRS; unlisted sentence types return
        /// Undefined.
        /// </summary>
        public static QuicksinSentenceType ToShelbySentenceType(this SuiteSentenceType suiteSentenceType)
        {
            switch (suiteSentenceType)
            {
                // Each listed sentence type maps to the QuicksinSentenceType member of the same
                // name, so a listed value keeps its identity through the conversion.
                case SuiteSentenceType.Basic:
                    return QuicksinSentenceType.Basic;
                case SuiteSentenceType.Hfe:
                    return QuicksinSentenceType.Hfe;
                case SuiteSentenceType.HfeLp:
                    return QuicksinSentenceType.HfeLp;
                default:
                    return QuicksinSentenceType.Undefined;
            }
        }

        /// <summary>
        /// Unlisted age groups return Undefined rather than a guessed group.
        /// </summary>
        public static BkbSinDataAgeGroup ToShelbyBkbSinDataAgeGroup(this SuiteAgeGroup suiteAgeGroup)
        {
            switch (suiteAgeGroup)
            {
                // Each listed age group returns directly. Unlisted or undefined values reach the
                // default branch and come back as Undefined.
                case SuiteAgeGroup.Child56:
                    return BkbSinDataAgeGroup.Child56;
                case SuiteAgeGroup.Child710:
                    return BkbSinDataAgeGroup.Child710;
                case SuiteAgeGroup.Child1018:
                    return BkbSinDataAgeGroup.Child1114;
                case SuiteAgeGroup.Adult:
                    return BkbSinDataAgeGroup.Adult;
                default:
                    return BkbSinDataAgeGroup.Undefined;
            }
        }

        /// <summary>
        /// Anything other than Negative or Positive is reported as False.
        /// </summary>
        public static StengerType ToShelbyStengerType(this SuiteStenger suiteStenger)
        {
            switch (suiteStenger)
            {
                // Negative and Positive map to Minus and Plus. Any other input, including an
                // undefined cast value, comes back as False rather than throwing.
                case SuiteStenger.Negative:
                    return StengerType.Minus;
                case SuiteStenger.Positive:
                    return StengerType.Plus;
                default:
                    return StengerType.False;
            }
        }

        /// <summary>
        /// Reverse of ToShelbySignalOutputTypeDevice, but not a strict inverse: InsertPhone and any
        /// unlisted output type both come back as Air, so a round trip through this pair cannot
        /// tell InsertPhone from AirConductor.
        /// </summary>
        public static SuiteConductionType ToSuiteConductionType(this SignalOutputTypeDevice shelbyConductionType)
        {
            switch (shelbyConductionType)
            {
                // The mapping is many-to-one: two device types produce Air here. Converting Air
                // back with ToShelbySignalOutputTypeDevice always yields AirConductor, never
                // InsertPhone.
                case SignalOutputTypeDevice.AirConductor:
                case SignalOutputTypeDevice.InsertPhone:
                    return SuiteConductionType.Air;
                case SignalOutputTypeDevice.BoneConductor:
                    return SuiteConductionType.Bone;
                case SignalOutputTypeDevice.BoneConductorForehead:
                    return SuiteConductionType.Forehead;
                case SignalOutputTypeDevice.FreeField:
                    return SuiteConductionType.SoundField;
                // This default catches every output device not listed above, including undefined
                // values, and reports it as Air conduction.
                default:
                    return SuiteConductionType.Air;
            }
        }
    }
}
