/*
 * Converts audiometric enums and speech test records from the source model into the target model
 * types, mostly as extension methods that are pure switch or lookup mappings. In most of the enum
 * mappers, a value that is not listed falls back to a fixed default; the frequency lookup does the
 * same. ConvertSpeechMeasurementCondition builds a full condition object by combining the
 * signal-type, output, hearing-condition, auxiliary and threshold mappers. For speech points,
 * GetWordListFromSpeechPoint finds the distinct word lists under one condition GUID.
 * ExtractShelbySpeechPointsGroupByWordListName then collects the points for one of those names, up
 * to a fixed cap. The only state shared between methods is that cap constant.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ValbeLia.IxtadorCoreReporting;
using EvnoVik;

namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
    public static class ShelbyNoahConverterUtilities
    {
        /// <summary>
        /// Upper bound on how many points ExtractShelbySpeechPointsGroupByWordListName returns for
        /// one condition and word list; for example, 30 matching records yield only the first 24.
        /// </summary>
        const int MaxSpeechPointLength = 24;

        /// <summary>
        /// Switch mapping that starts from Unknown, so any signal type without a case returns
        /// Unknown. The isWarbleTone flag is consulted only for PureTone, so NarrowBandNoise with
        /// true still yields NarrowBandNoise. ConvertSpeechMeasurementCondition always passes false
        /// here, for both stimulus and masking.
        /// </summary>
        public static AudioMetricMeasurementConditions_TypeStimulusSignalType
            ToAudioMetricMeasurementConditionsTypeStimulusSignalType(
                this SignalTypeDevice shelbySignalType, bool isWarbleTone)
        {
            var noahType = AudioMetricMeasurementConditions_TypeStimulusSignalType.Unknown;
            switch (shelbySignalType)
            {
                case SignalTypeDevice.PureTone:
                    noahType = isWarbleTone
                        ? AudioMetricMeasurementConditions_TypeStimulusSignalType.WarbleTone
                        : AudioMetricMeasurementConditions_TypeStimulusSignalType.PureTone;
                    break;
                case SignalTypeDevice.NarrowBandNoise:
                    noahType = AudioMetricMeasurementConditions_TypeStimulusSignalType.NarrowBandNoise;
                    break;
                case SignalTypeDevice.WhiteNoise:
                    noahType = AudioMetricMeasurementConditions_TypeStimulusSignalType.WhiteNoise;
                    break;
                case SignalTypeDevice.Microphone:
                    noahType = AudioMetricMeasurementConditions_TypeStimulusSignalType.Microphone;
                    break;
                case SignalTypeDevice.AuxiliarySignal:
                // Both auxiliary inputs collapse onto one target value, so the result no longer
                // tells them apart.
                case SignalTypeDevice.Aux2:
                    noahType = AudioMetricMeasurementConditions_TypeStimulusSignalType.AuxiliarySignal;
                    break;
                case SignalTypeDevice.SpeechNoise:
                    noahType = AudioMetricMeasurementConditions_TypeStimulusSignalType.SpeechNoise;
                    break;
                case SignalTypeDevice.NoSignalApplied:
                    noahType = AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
                    break;
            }

            return noahType;
        }

        /// <summary>
        /// The dual-channel flag takes precedence over the ear for every output that reads it. The
        /// ear only separates Left from everything else: Right, or any other EarSide value, selects
        /// the right-hand variant. Devices without a case return Unknown.
        /// </summary>
        public static SignalOutput_Type ToNoahSignalOutputType(
            this SignalOutputTypeDevice shelbySignalOutputDevice, 
            EarSide ear, 
            bool dualChannelStimulus = false)
        {
            var noahType = SignalOutput_Type.Unknown;
            switch (shelbySignalOutputDevice)
            {
                case SignalOutputTypeDevice.AirConductor:
                    noahType = dualChannelStimulus
                        ? SignalOutput_Type.TDHDualChannelStimulus
                        : (ear == EarSide.Left
                            ? SignalOutput_Type.TDHLeft
                            : SignalOutput_Type.TDHRight);
                    break;
                case SignalOutputTypeDevice.InsertPhone:
                    noahType = dualChannelStimulus
                        ? SignalOutput_Type.InsertDualChannelStimulus
                        : (ear == EarSide.Left
                            ? SignalOutput_Type.InsertLeft
                            : SignalOutput_Type.InsertRight);
                    break;
                // Forehead bone conduction ignores both ear and dual-channel flag and always
                // yields the binaural value. Ordinary BoneConductor below still splits by ear.
                case SignalOutputTypeDevice.BoneConductorForehead:
                    noahType = SignalOutput_Type.BoneConductorBinaural;
                    break;
                case SignalOutputTypeDevice.BoneConductor:
                    noahType = dualChannelStimulus
                        ? SignalOutput_Type.BoneConductorDualChannelStimulus
                        : (ear == EarSide.Left
                            ? SignalOutput_Type.BoneConductorLeft
                            : SignalOutput_Type.BoneConductorRight);
                    break;
                // Free field selects the SoundField…35dBInputHearingLevel members by ear; no level
                // is read from the input, the member is chosen by name only.
                case SignalOutputTypeDevice.FreeField:
                    noahType = dualChannelStimulus
                        ? SignalOutput_Type.SoundFieldDualChannelStimulus
                        : (ear == EarSide.Left
                            ? SignalOutput_Type.SoundFieldLeft35dBInputHearingLevel
                            : SignalOutput_Type.SoundFieldRight35dBInputHearingLevel);
                    break;
                case SignalOutputTypeDevice.NoSignalOutput:
                    noahType = SignalOutput_Type.NoSignalOutput;
                    break;
            }
            
            return noahType;
        }

        /// <summary>
        /// Steady and FM both count as continuous, and Pulsed and Gated both count as pulsed; any
        /// other presentation yields Unknown. ConvertSpeechMeasurementCondition does not call this
        /// and sets Continuous directly.
        /// </summary>
        public static AudioMetricMeasurementConditions_TypeStimulusPresentationType
            ToAudioMetricMeasurementConditions_TypeStimulusPresentationType(this SignalPresentationType shelbyPresentation)
        {
            var noahPresentation = AudioMetricMeasurementConditions_TypeStimulusPresentationType.Unknown;
            switch (shelbyPresentation)
            {
                case SignalPresentationType.Steady:
                case SignalPresentationType.FM:
                    noahPresentation = AudioMetricMeasurementConditions_TypeStimulusPresentationType.Continuous;
                    break;
                case SignalPresentationType.Pulsed:
                case SignalPresentationType.Gated:
                    noahPresentation = AudioMetricMeasurementConditions_TypeStimulusPresentationType.PulsedPresentation;
                    break;
            }

            return noahPresentation;
        }

        /// <summary>
        /// One-to-one transducer mapping, except that DD65 and DD65v2 both become DD65. Transducers
        /// without a case return Unknown.
        /// </summary>
        public static Transducer_Type ToNoahTransducer_Type(this ShelbyTransducerType shelbyType)
        {
            var noahType = Transducer_Type.Unknown;
            switch (shelbyType)
            {
                case ShelbyTransducerType.B71:
                    noahType = Transducer_Type.B71;
                    break;
                case ShelbyTransducerType.B81:
                    noahType = Transducer_Type.B81;
                    break;
                case ShelbyTransducerType.DD45:
                    noahType = Transducer_Type.DD45;
                    break;
                case ShelbyTransducerType.TDH50:
                    noahType = Transducer_Type.TDH50;
                    break;
                case ShelbyTransducerType.IP30:
                    noahType = Transducer_Type.IP30;
                    break;
                case ShelbyTransducerType.HDA200:
                    noahType = Transducer_Type.HDA200;
                    break;
                case ShelbyTransducerType.HDA280:
                    noahType = Transducer_Type.HDA280;
                    break;
                case ShelbyTransducerType.DD65:
                case ShelbyTransducerType.DD65v2:
                    noahType = Transducer_Type.DD65;
                    break;
            }

            return noahType;
        }

        /// <summary>
        /// Unaided maps to NoCondition, not to the UnAided member. UnAided comes back only as the
        /// starting value, for inputs that match no case. Aided and CochlearImplant both give
        /// Aided1; ToDeviceSolutionsType is what keeps those two apart.
        /// </summary>
        public static HearingInstrumentCondition_Type ToNoaHearingInstrument1Condition(
            this HearingConditionDevice shelbyHearingCondition)
        {
            var noahHc = HearingInstrumentCondition_Type.UnAided;
            switch (shelbyHearingCondition)
            {
                case HearingConditionDevice.Unaided:
                    noahHc = HearingInstrumentCondition_Type.NoCondition;
                    break;
                case HearingConditionDevice.Aided:
                case HearingConditionDevice.CochlearImplant:
                    noahHc = HearingInstrumentCondition_Type.Aided1;
                    break;
                case HearingConditionDevice.Unknown:
                    noahHc = HearingInstrumentCondition_Type.Unknown;
                    break;
            }

            return noahHc;
        }

        public static DeviceSolutions_Type ToDeviceSolutionsType(
            this HearingConditionDevice shelbyConditionDevice)
        {
            // A fresh object with default properties; for Unaided, Unknown or any unlisted
            // condition it is returned untouched. Left and right always receive the same value
            // because the input is a single condition for both ears.
            var deviceSolutionsType = new DeviceSolutions_Type();
            switch (shelbyConditionDevice)
            {
                case HearingConditionDevice.Aided:
                    deviceSolutionsType.LeftEarDevice = AidedSolutions_Type.AcousticHearingAid;
                    deviceSolutionsType.RightEarDevice = AidedSolutions_Type.AcousticHearingAid;
                    break;
                case HearingConditionDevice.CochlearImplant:
                    deviceSolutionsType.LeftEarDevice = AidedSolutions_Type.CochlearImplant;
                    deviceSolutionsType.RightEarDevice = AidedSolutions_Type.CochlearImplant;
                    break;
            }

            return deviceSolutionsType;
        }

        /// <summary>
        /// Convert the Shelby Point Status enum to the NOAH type point status.
        /// </summary>
        /// <param name="shelbyPointStatus">The Shelby point status value.</param>
        /// <returns>The equivalent value in NOAH.</returns>
        public static PointStatus_Type ToNoahPointStatusType(this EvnoVik.PointStatus shelbyPointStatus)
        {
            // Normal is the fallback, so Normal itself, the Weber statuses and any other unlisted
            // status all map to Normal. ConvertShelbyToNoahPointStatus uses Unknown as its
            // fallback instead; callers must pick the one whose default they need.
            PointStatus_Type noahType = PointStatus_Type.Normal;

            switch (shelbyPointStatus)
            {
                case EvnoVik.PointStatus.DidNotTest:
                    noahType = PointStatus_Type.DidNotTest;
                    break;
                case EvnoVik.PointStatus.NoResponse:
                    noahType = PointStatus_Type.NoResponse;
                    break;
                case EvnoVik.PointStatus.Unknown:
                    noahType = PointStatus_Type.Unknown;
                    break;
            }

            return noahType;
        }

        public static WeberPointStatus_Type ToNoahWeberPointStatusType(this EvnoVik.PointStatus shelbyPointStatus)
        {
            // NoResponse is the fallback for every non-Weber status, including Normal. Only the
            // three Weber statuses give a direction; WeberLeftRight becomes Center.
            WeberPointStatus_Type noahType = WeberPointStatus_Type.NoResponse;

            switch (shelbyPointStatus)
            {
                case EvnoVik.PointStatus.WeberLeft:
                    noahType = WeberPointStatus_Type.Left;
                    break;
                case EvnoVik.PointStatus.WeberRight:
                    noahType = WeberPointStatus_Type.Right;
                    break;
                case EvnoVik.PointStatus.WeberLeftRight:
                    noahType = WeberPointStatus_Type.Center;
                    break;
            }

            return noahType;
        }

        /// <summary>
        /// Convert the Shelby Frequency object to the enum used on the NOAH side.
        /// </summary>
        /// <param name="shelbyFrequencyValue">The Shelby frequency value.</param>
        /// <returns>The corresponding value for the ear and frequency.</returns>
        public static FrequenciesUsedForToneAverage_TypeLeftEar1 ToNoahFrequenciesUsedForToneAverageTypeLeftEar1(this int shelbyFrequencyValue)
        {
            // The table is rebuilt on every call and needs an exact hertz match. For example, 1000
            // gives Item1000, while 1250 or a negative value falls through to User1.
            FrequenciesUsedForToneAverage_TypeLeftEar1 noahFreq = FrequenciesUsedForToneAverage_TypeLeftEar1.User1;
            Dictionary<int, FrequenciesUsedForToneAverage_TypeLeftEar1> soundFieldFreqDictionary =
                new Dictionary<int, FrequenciesUsedForToneAverage_TypeLeftEar1>
                {
                    { 125, FrequenciesUsedForToneAverage_TypeLeftEar1.Item125 },
                    { 250, FrequenciesUsedForToneAverage_TypeLeftEar1.Item250 },
                    { 500, FrequenciesUsedForToneAverage_TypeLeftEar1.Item500 },
                    { 750, FrequenciesUsedForToneAverage_TypeLeftEar1.Item750 },
                    { 1000, FrequenciesUsedForToneAverage_TypeLeftEar1.Item1000 },
                    { 1500, FrequenciesUsedForToneAverage_TypeLeftEar1.Item1500 },
                    { 2000, FrequenciesUsedForToneAverage_TypeLeftEar1.Item2000 },
                    { 3000, FrequenciesUsedForToneAverage_TypeLeftEar1.Item3000 },
                    { 4000, FrequenciesUsedForToneAverage_TypeLeftEar1.Item4000 },
                    { 6000, FrequenciesUsedForToneAverage_TypeLeftEar1.Item6000 },
                    { 8000, FrequenciesUsedForToneAverage_TypeLeftEar1.Item8000 },
                    { 12000, FrequenciesUsedForToneAverage_TypeLeftEar1.Item12000 },
                    { 16000, FrequenciesUsedForToneAverage_TypeLeftEar1.Item16000 },
                };
            if (soundFieldFreqDictionary.Keys.Contains(shelbyFrequencyValue))
            {
                noahFreq = soundFieldFreqDictionary[shelbyFrequencyValue];
            }

            return noahFreq;
        }

        public static string ToStringForDatabase(this int number)
        {
            // Formats with the invariant culture, so the text does not depend on the current
            // thread culture; for example, -5 becomes "-5".
            return number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Convert the given string to an enum value of the given enum type
        /// T. This should be safe given our specific set of enums.
        /// </summary>
        /// <typeparam name="T">The type of enum.</typeparam>
        /// <param name="enumString">The enumeration String.</param>
        /// <returns>The corresponding value for the enumeration in the string.</returns>
        /// <exception cref="ArgumentException">If the enumString cannot be parsed.</exception>
        public static T ToEnum<T>(this string enumString)
        {
            try
            {
                // Parsing ignores case, so "pulsed" matches a member named Pulsed. T has no enum
                // constraint, so a non-enum T fails only at run time, inside Enum.Parse.
                return (T)Enum.Parse(typeof(T), enumString, true);
            }
            catch (Exception ex)
            {
                // The exception is written to the console and then rethrown with a bare throw,
                // which keeps its original stack trace. Callers still receive the
                // ArgumentException, or ArgumentNullException for a null string.
                Console.WriteLine(ex);
                throw;
            }
        }

        public static SpeechThreshold_Type FromShelbyToNoahSpeechThresholdType(this 
            SpeechTestType shelbySpeechTestType)
        {
            // Stays NotUsed for every test type except SRT and SDT; for example, QUICKSIN yields
            // NotUsed. The two checks exclude each other, so their order does not matter.
            var noahSpeechType = SpeechThreshold_Type.NotUsed;
            if (Equals(shelbySpeechTestType, SpeechTestType.SRT))
            {
                noahSpeechType = SpeechThreshold_Type.SRT;
            }
            if (Equals(shelbySpeechTestType, SpeechTestType.SDT))
            {
                noahSpeechType = SpeechThreshold_Type.SDT;
            }

            return noahSpeechType;
        }

        /// <summary>
        /// The test type is checked before the speech type. QUICKSIN always gives SentenceMaterial,
        /// whatever the speech type. SRT_QS picks the mono-syllabic QuickSIN value only for
        /// MonoSyllabicWords; any other speech type, Unknown included, gets the multi-syllabic one.
        /// </summary>
        public static AuxiliaryParameter_Type ShelbyToNoahAuxiliaryParameterType(this 
            SpeechType shelbySpeechType, SpeechTestType spType)
        {
            var aux1 = AuxiliaryParameter_Type.Unknown;

            if (spType == SpeechTestType.QUICKSIN)
            {
                aux1 = AuxiliaryParameter_Type.SentenceMaterial;
            }
            else if (spType == SpeechTestType.SRT_QS)
            {
                aux1 = shelbySpeechType == SpeechType.MonoSyllabicWords
                    ? AuxiliaryParameter_Type.MonoSyllabicWords_QuickSIN
                    : AuxiliaryParameter_Type.MultiSyllabicWords_QuickSIN;
            }
            else
            {
                switch (shelbySpeechType)
                {
                    case SpeechType.Unknown:
                        break;
                    case SpeechType.MonoSyllabicWords:
                        aux1 = AuxiliaryParameter_Type.MonoSyllabicWords;
                        break;
                    case SpeechType.MultiSyllabicWords:
                        aux1 = AuxiliaryParameter_Type.MultiSyllabicWords;
                        break;
                    case SpeechType.Numbers:
                        aux1 = AuxiliaryParameter_Type.Numerals;
                        break;
                    case SpeechType.Sentences:
                        aux1 = AuxiliaryParameter_Type.SentenceMaterial;
                        break;
                    // Spondees share the MultiSyllabicWords value. Unknown, and any speech type
                    // without a case, leaves the result Unknown.
                    case SpeechType.Spondees:
                        aux1 = AuxiliaryParameter_Type.MultiSyllabicWords;
                        break;
                }
            }

            return aux1;
        }

        /// <summary>
        /// Convert the Shelby record to the NOAH type object.
        /// </summary>
        /// <param name="speechMeasConditionsRecord">The Shelby record.</param>
        public static AudioMetricMeasurementConditions_Type ConvertSpeechMeasurementCondition(this SpeechMeasConditionsRecord speechMeasConditionsRecord, SpeechTestType spTestType)
        {
            // Read once and used to gate both masking fields. When false, masking becomes
            // NoSignalApplied and NoSignalOutput, whatever the record's masking values hold.
            var isMaskingTypeSpecified = speechMeasConditionsRecord.MaskingSignalTypeSpecified;
            // The stimulus output uses the record's ear. The masking output uses the opposite ear
            // from OppositeSideEar, and both share the record's dual-channel flag. Weighting is
            // fixed to HL and presentation to Continuous; none of these four fields is read from
            // the record. The auxiliary and threshold values both derive from spTestType.
            return new AudioMetricMeasurementConditions_Type
            {
                StimulusSignalType = speechMeasConditionsRecord.StimulusSignalType
                    .ToAudioMetricMeasurementConditionsTypeStimulusSignalType(false),
                MaskingSignalType = isMaskingTypeSpecified
                    ? speechMeasConditionsRecord.MaskingSignalType
                        .ToAudioMetricMeasurementConditionsTypeStimulusSignalType(false)
                    : AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied,
                StimulusSignalOutput = speechMeasConditionsRecord.StimulusSignalOutput
                    .ToNoahSignalOutputType(speechMeasConditionsRecord.EarSide,
                        speechMeasConditionsRecord.DualChannelBilateralStimulus),
                MaskingSignalOutput = isMaskingTypeSpecified
                    ? speechMeasConditionsRecord.MaskingSignalOutput
                        .ToNoahSignalOutputType(speechMeasConditionsRecord.EarSide.OppositeSideEar(),
                            speechMeasConditionsRecord.DualChannelBilateralStimulus)
                    : SignalOutput_Type.NoSignalOutput,
                StimulusdBWeighting = dBweighting_Type.HL,
                MaskingdBWeighting = dBweighting_Type.HL,
                StimulusPresentationType = AudioMetricMeasurementConditions_TypeStimulusPresentationType.Continuous,
                MaskingPresentationType = AudioMetricMeasurementConditions_TypeStimulusPresentationType.Continuous,
                HearingInstrument_1_Condition =
                    speechMeasConditionsRecord.HearingCondition.ToNoaHearingInstrument1Condition(),
                StimulusAuxiliary = ShelbyToNoahAuxiliaryParameterType(speechMeasConditionsRecord.SpeechType, spTestType),
                SpeechThresholdType = FromShelbyToNoahSpeechThresholdType(spTestType)
            };
        }

        /// <summary>
        /// Convert the Shelby record to the NOAH type object.
        /// </summary>
        /// <param name="speechPointsRecord">The Shelby record.</param>
        public static SpeechScorePoint_Type ConvertSpeechPoint(this SpeechPointsRecord speechPointsRecord)
        {
            // A null record yields a new point with default values rather than null, so a caller
            // can add the result without checking it.
            SpeechScorePoint_Type speechPoint = new SpeechScorePoint_Type();
            if (speechPointsRecord == null)
            {
                return speechPoint;
            }

            speechPoint.ScorePercent = Convert.ToDecimal(speechPointsRecord.ScorePercent);
            // The word count is formatted with the invariant culture, matching
            // ToStringForDatabase.
            speechPoint.NumberOfWords = Convert.ToString(speechPointsRecord.NumberOfWords, CultureInfo.InvariantCulture);
            speechPoint.StimulusLevel = (decimal)speechPointsRecord.StimulusLevel;
            // The specified flag is copied as is, while MaskingLevel is written only when that
            // flag is true and otherwise keeps its default.
            speechPoint.MaskingLevelSpecified = speechPointsRecord.MaskingLevelSpecified;
            // Status goes through ConvertShelbyToNoahPointStatus, so Weber or other unlisted
            // statuses become Unknown here.
            speechPoint.SpeechPointStatus = ConvertShelbyToNoahPointStatus(speechPointsRecord.SpeechPointStatus);
            if (speechPointsRecord.MaskingLevelSpecified)
            {
                speechPoint.MaskingLevel = (decimal)speechPointsRecord.MaskingLevel;
            }

            return speechPoint;
        }

        /// <summary>
        /// Each of the four plain statuses has its own case, and the default covers everything
        /// else, Weber statuses included, as Unknown. ToNoahPointStatusType maps those same inputs
        /// to Normal instead.
        /// </summary>
        public static PointStatus_Type ConvertShelbyToNoahPointStatus(this EvnoVik.PointStatus shelbyPointStatus)
        {
            PointStatus_Type pointStatusEnum;
            switch (shelbyPointStatus)
            {
                case EvnoVik.PointStatus.Unknown:
                    pointStatusEnum = PointStatus_Type.Unknown;
                    break;
                case EvnoVik.PointStatus.Normal:
                    pointStatusEnum = PointStatus_Type.Normal;
                    break;
                case EvnoVik.PointStatus.NoResponse:
                    pointStatusEnum = PointStatus_Type.NoResponse;
                    break;
                case EvnoVik.PointStatus.DidNotTest:
                    pointStatusEnum = PointStatus_Type.DidNotTest;
                    break;
                default:
                    pointStatusEnum = PointStatus_Type.Unknown;
                    break;
            }

            return pointStatusEnum;
        }

        /// <summary>
        /// A convenience method for extracting speech points from the Shelby object and convert it to Noah model.
        /// </summary>
        /// <param name="speechDataSpeechTest">Shelby <see cref="SpeechDataSpeechTest"/> object.</param>
        /// <param name="measurementConditionGuid">Shelby measurement condition GUID.</param>
        /// <param name="wordListName">Word list name.</param>
        /// <returns>A collection of <see cref="SpeechScorePoint_Type"/> object.</returns>
        public static List<SpeechScorePoint_Type> ExtractShelbySpeechPointsGroupByWordListName(
            this SpeechDataSpeechTest speechDataSpeechTest, string measurementConditionGuid, string wordListName)
        {
            List<SpeechScorePoint_Type> scorePointList = new List<SpeechScorePoint_Type>();

            // Each of the three guards returns an empty list rather than null, so callers can
            // enumerate the result directly.
            if (speechDataSpeechTest == null)
            {
                return scorePointList;
            }

            if (speechDataSpeechTest.SpeechResultPoint == null)
            {
                return scorePointList;
            }

            if (speechDataSpeechTest.SpeechResultPoint.Count <= 0)
            {
                return scorePointList;
            }

            foreach (SpeechPointsRecord speechPointsRecord in speechDataSpeechTest.SpeechResultPoint)
            {
                // Static object.Equals is used, so a record whose GUID is null matches only when
                // the argument is also null.
                if (Equals(speechPointsRecord.SpeechMeasConditionGUID, measurementConditionGuid))
                {
                    // The word list name comes from the first Track entry only. It stays null when
                    // Track is null or empty, so passing a null wordListName collects exactly
                    // those records. GetWordListFromSpeechPoint reports null for the same cases.
                    string currentTestWordListName = null;
                    if (speechPointsRecord.Track != null)
                    {
                        currentTestWordListName = speechPointsRecord.Track.Count > 0
                            ? speechPointsRecord.Track[0].WordlistName
                            : null;
                    }

                    if (Equals(currentTestWordListName, wordListName))
                    {
                        // The point is built inline with the same field rules as
                        // ConvertSpeechPoint: masking level is copied only when specified, and
                        // status goes through ConvertShelbyToNoahPointStatus.
                        var speechScorePointType = new SpeechScorePoint_Type
                        {
                            StimulusLevel = Convert.ToDecimal(speechPointsRecord.StimulusLevel)
                        };
                        if (speechPointsRecord.MaskingLevelSpecified)
                        {
                            speechScorePointType.MaskingLevel = Convert.ToDecimal(speechPointsRecord.MaskingLevel);
                            speechScorePointType.MaskingLevelSpecified = true;
                        }
                        else
                        {
                            speechScorePointType.MaskingLevelSpecified = false;
                        }

                        speechScorePointType.ScorePercent = Convert.ToDecimal(speechPointsRecord.ScorePercent);
                        speechScorePointType.NumberOfWords = Convert.ToString(speechPointsRecord.NumberOfWords);
                        speechScorePointType.SpeechPointStatus = ConvertShelbyToNoahPointStatus(
                            speechPointsRecord.SpeechPointStatus);

                        //Constraint for the maximum number of speech points
                        if (scorePointList.Count >= MaxSpeechPointLength)
                        {
                            break;
                        }

                        scorePointList.Add(speechScorePointType);
                    }
                }
            }

            return scorePointList;
        }

        /// <summary>
        /// Returns the distinct word list names for one condition, in first-seen order, with a
        /// single null standing for records whose Track is null or empty. For example, records
        /// named A, A, (no track), B give [A, null, B]. Each entry can be passed to
        /// ExtractShelbySpeechPointsGroupByWordListName to get that group's points.
        /// </summary>
        public static List<string> GetWordListFromSpeechPoint(this List<SpeechPointsRecord> speechPoints, string measurementConditonGuid)
        {
            var wordLists = new List<string>();
            if (speechPoints == null)
            {
                return wordLists;
            }

            if (speechPoints.Count == 0)
            {
                return wordLists;
            }

            foreach (var speechPointsRecord in speechPoints)
            {
                if (Equals(speechPointsRecord.SpeechMeasConditionGUID, measurementConditonGuid))
                {
                    if (speechPointsRecord.Track == null)
                    {
                        // List.Contains accepts null, so the null entry is added at most once,
                        // however many records lack tracks.
                        if (!wordLists.Contains(null))
                        {
                            wordLists.Add(null);
                        }
                    }
                    else if (speechPointsRecord.Track.Count > 0)
                    {
                        var currentTestWordListName = speechPointsRecord.Track[0].WordlistName;
                        if (!wordLists.Contains(currentTestWordListName))
                        {
                            wordLists.Add(currentTestWordListName);
                        }
                    }
                    else
                    {
                        // An empty Track is treated like a missing one, matching how the extractor
                        // derives a null name.
                        if (!wordLists.Contains(null))
                        {
                            wordLists.Add(null);
                        }
                    }
                }
            }

            return wordLists;
        }

        /// <summary>
        /// Indicates whether the given <see cref="SpeechMeasConditionsRecord"/> Stimulus Signal stype is set to Free Field.
        /// </summary>
        /// <param name="measurementCondition"><see cref="SpeechMeasConditionsRecord"/></param>
        /// <returns>True if is a free field test or False.</returns>
        public static bool IsStimulusSignalOutputFreeField(this SpeechMeasConditionsRecord measurementCondition)
        {
            // Static Equals compares the two enum values after boxing. Calling this on a null
            // record throws NullReferenceException when the property is read.
            return Equals(measurementCondition.StimulusSignalOutput, SignalOutputTypeDevice.FreeField);
        }

        /// <summary>
        /// Truncates a string using specific maximum length
        /// </summary>
        /// <param name="value">String to truncate</param>
        /// <param name="maxLength">Max length</param>
        /// <returns>Truncated string</returns>
        public static string TruncateWithMaxLength(this string value, int maxLength)
        {
            // Null or empty input is returned unchanged. A maxLength below 1 also returns the
            // whole string rather than an empty one: ("abcdef", 0) gives "abcdef", while
            // ("abcdef", 4) gives "abcd".
            if (string.IsNullOrEmpty(value) || maxLength < 1)
            {
                return value;
            }

            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }
    }
}
