/*
 * Holds, as public static strings, the element and attribute names used when reading suite patient
 * and session XML, so other code can refer to each name from one place. Each value is the field
 * name without its Str prefix; for example, StrPatientRepository holds PatientRepository.
 */
namespace SuiteDataConverter
{
    /// <summary>
    /// Every member is static and is not const, so its value is read at run time rather than folded
    /// in at compile time, and none of them can serve as a switch case label.
    /// </summary>
    public class SuiteXmlElmAttrName
    {
        /// <summary>
        /// The constructor does nothing, and an instance holds no state of its own, since every
        /// name lives in a static field.
        /// </summary>
        public SuiteXmlElmAttrName()
        {}
        /// <summary>
        /// When one of these strings becomes an XName for a LINQ to XML lookup, the match is exact
        /// and case-sensitive, so patientrepository in a document would not be found by this value.
        /// </summary>
        public static string StrPatientRepository = "PatientRepository";
        public static string StrFirstName = "FirstName";
        public static string StrLastName = "LastName";
        /// <summary>
        /// Id and Identifier are two separate names, and a lookup with one never finds an element
        /// or attribute written with the other.
        /// </summary>
        public static string StrId = "Id";
        public static string StrIdentifier = "Identifier";
        public static string StrGender = "Gender";
        public static string StrBirthdate = "Birthdate";
        public static string StrRepositoryId = "RepositoryId";
        public static string StrPatient = "Patient";
        public static string StrSuiteSession = "SuiteSession";
        public static string StrSuiteSoundAudiometry = "SuiteSoundAudiometry";
        public static string StrSoundAudiometry = "SoundAudiometry";
        public static string StrEntityId = "EntityId";
        public static string StrCreationDate = "CreationDate";
        public static string StrFacilityName = "FacilityName";
        public static string StrExaminerName = "ExaminerName";
        public static string StrInstrumentDescription = "InstrumentDescription";
        public static string StrInstrumentSerialNumber = "InstrumentSerialNumber";
        public static string StrInstrumentCalibrationDate = "InstrumentCalibrationDate";
        public static string StrReliability = "Reliability";
        public static string StrSymbolSet = "SymbolSet";
        public static string StrOriginatingAudiometer = "OriginatingAudiometer";
        /// <summary>
        /// Ear is distinct from EarSide, RightEar, LeftEar and BothEars further down; each is its
        /// own name and must be looked up through its own field.
        /// </summary>
        public static string StrEar = "Ear";
        public static string StrAssist = "Assist";
        public static string StrPurpose = "Purpose";
        public static string StrTransmissionMedium = "TransmissionMedium";
        public static string StrTestType = "TestType";
        public static string StrSignalType = "SignalType";
        public static string StrMaskingSignalType = "MaskingSignalType";
        public static string StrAllowMaskedUnmaskedCohabit = "AllowMaskedUnmaskedCohabit";
        public static string StrIsSecondary = "IsSecondary";
        public static string StrBoneVibratorCalibration = "BoneVibratorCalibration";
        public static string StrSII = "SII";
        public static string StrPureToneAverage = "PureToneAverage";
        /// <summary>
        /// TestDetail and TestDetails differ only by the trailing s, so the wrong field gives a
        /// lookup that finds nothing, with a null result from XElement.Element rather than an
        /// error. SpeechPoint and SpeechPoints pair up the same way.
        /// </summary>
        public static string StrTestDetail = "TestDetail";
        public static string StrTestDetails = "TestDetails";
        public static string StrCompletionStatus = "CompletionStatus";
        public static string StrFrequency = "Frequency";
        public static string StrTestEarThreshold = "TestEarThreshold";
        public static string StrMaskingEarThreshold = "MaskingEarThreshold";
        public static string StrTransducer = "Transducer";
        public static string StrStenger = "Stenger";
        public static string StrSpeech = "Speech";
        /// <summary>
        /// SpeechMeasure, SpeechMeasurement and SpeechSubMeasurement are three distinct names that
        /// share a stem, and each field must be used for the exact spelling it holds.
        /// </summary>
        public static string StrSpeechMeasure = "SpeechMeasure";
        public static string StrSpeechMeasurement = "SpeechMeasurement";
        public static string StrSpeechSubMeasurement = "SpeechSubMeasurement";
        public static string StrRolloverIndex = "RolloverIndex";
        public static string StrConductionType = "ConductionType";
        public static string StrMaximumIntensityLevel = "MaximumIntensityLevel";
        public static string StrMinimumIntensityLevel = "MinimumIntensityLevel";
        public static string StrSyllabicMaterialType = "SyllabicMaterialType";
        public static string StrSpeechMaterialType = "SpeechMaterialType";
        public static string StrSignal = "Signal";
        public static string StrMaskingSignal = "MaskingSignal";
        public static string StrIntensityLevel = "IntensityLevel";
        public static string StrIntensityMaskingLevel = "IntensityMaskingLevel";
        public static string StrScore = "Score";
        public static string StrStatus = "Status";
        public static string StrTotalWordsRepeatedCorrectly = "TotalWordsRepeatedCorrectly";
        public static string StrWordlistName = "WordlistName";
        public static string StrIsBinaural = "IsBinaural";
        public static string StrSpeechPoint = "SpeechPoint";
        public static string StrSpeechPoints = "SpeechPoints";
        public static string StrQuickSIN = "QuickSIN";
        public static string StrQuickSinMeasured = "QuickSinMeasured";
        /// <summary>
        /// GroupID keeps an upper-case ID, unlike Id above, so the two values differ in case and,
        /// since XML names match exactly, never stand in for one another.
        /// </summary>
        public static string StrGroupID = "GroupID";
        public static string StrEarSide = "EarSide";
        public static string StrTotalSNR = "TotalSNR";
        public static string StrSnr50 = "Snr50";
        public static string StrIntensityHl = "IntensityHl";
        public static string StrTransducerType = "TransducerType";
        public static string StrSentenceType = "SentenceType";
        public static string StrWordList = "WordList";
        public static string StrGroup1 = "Group1";
        public static string StrGroup2 = "Group2";
        public static string StrQuickSinGroup = "QuickSinGroup";
        public static string StrCalculatedValues = "CalculatedValues";
        public static string StrQuickSinCalculated = "QuickSinCalculated";
        public static string StrRightEar = "RightEar";
        public static string StrLeftEar = "LeftEar";
        public static string StrBothEars = "BothEars";
        public static string StrQuickSinEar = "QuickSinEar";
        public static string StrBasicSNRLossAvg = "BasicSNRLossAvg";
        public static string StrHfeSNRLossAvg = "HfeSNRLossAvg";
        public static string StrHfeLpSNRLossAvg = "HfeLpSNRLossAvg";
        public static string StrBkbTest = "BkbTest";
        public static string StrAgeGroup = "AgeGroup";
        public static string StrBkbMeasured = "BkbMeasured";
        public static string StrBkbGroup = "BkbGroup";
        public static string StrRightSnrLossAverage = "RightSnrLossAverage";
        public static string StrLeftSnrLossAverage = "LeftSnrLossAverage";
        public static string StrBothSnrLossAverage = "BothSnrLossAverage";
        public static string StrBkbEar = "BkbEar";
        public static string StrBkbCalculated = "BkbCalculated";
        public static string StrAudiometrySessionInfo = "AudiometrySessionInfo";
        /// <summary>
        /// PtaFrequenciesAc and PtaFrequenciesBc differ only in their last two letters, as do the
        /// four norm curve names below in their leading words.
        /// </summary>
        public static string StrPtaFrequenciesAc = "PtaFrequenciesAc";
        public static string StrPtaFrequenciesBc = "PtaFrequenciesBc";
        public static string StrFreeFieldMultiSyllabicNormCurve = "FreeFieldMultiSyllabicNormCurve";
        public static string StrFreeFieldSingleSyllabicNormCurve = "FreeFieldSingleSyllabicNormCurve";
        public static string StrPhoneMultiSyllabicNormCurve = "PhoneMultiSyllabicNormCurve";
        public static string StrPhoneSingleSyllabicNormCurve = "PhoneSingleSyllabicNormCurve";
        public static string StrValue = "Value";
        public static string StrSpeechCurvePoint = "SpeechCurvePoint";
        public static string StrClinicalSessionInfo = "ClinicalSessionInfo";
        /// <summary>
        /// A name added later needs its own static field here and should follow the same pattern,
        /// with the value equal to the field name minus Str.
        /// </summary>
        public static string StrComments = "Comments";
    }
}
