// Stand-in for the HIMSA audiometric data standard classes (audiogram formats 500/502, generated
// from HIMSA's schema and not served), with only the members that the Noah module's converters use.
// They serialize for real with XmlSerializer; element names are the member names, in no namespace.
using System;
using System.Xml;
using System.Xml.Serialization;

[Serializable]
[XmlRoot("HIMSAAudiometricStandard")]
public class HIMSAAudiometricStandard
{
    public FrequenciesUsedForToneAverage_Type FrequenciesUsedForToneAverage { get; set; }

    [XmlElement("ToneThresholdAudiogram")]
    public HIMSAAudiometricStandardToneThresholdAudiogram[] ToneThresholdAudiogram { get; set; }

    [XmlElement("MostComfortableLevel")]
    public HIMSAAudiometricStandardMostComfortableLevel[] MostComfortableLevel { get; set; }

    [XmlElement("UncomfortableLevel")]
    public HIMSAAudiometricStandardUncomfortableLevel[] UncomfortableLevel { get; set; }

    public MeasurementNotes_Type ToneNotes { get; set; }

    [XmlElement("WeberPoints")]
    public HIMSAAudiometricStandardWeberPoint[] WeberPoints { get; set; }

    [XmlElement("SpeechReceptionThresholdAudiogram")]
    public HIMSAAudiometricStandardSpeechReceptionThresholdAudiogram[] SpeechReceptionThresholdAudiogram { get; set; }

    [XmlElement("SpeechDiscriminationAudiogram")]
    public HIMSAAudiometricStandardSpeechDiscriminationAudiogram[] SpeechDiscriminationAudiogram { get; set; }

    [XmlElement("SpeechMostComfortableLevel")]
    public HIMSAAudiometricStandardSpeechMostComfortableLevel[] SpeechMostComfortableLevel { get; set; }

    [XmlElement("SpeechUncomfortableLevel")]
    public HIMSAAudiometricStandardSpeechUncomfortableLevel[] SpeechUncomfortableLevel { get; set; }

    public MeasurementNotes_Type SpeechNotes { get; set; }

    public HIMSAAudiometricStandardSupplementaryData SupplementaryData { get; set; }
}

[Serializable]
public class HIMSAAudiometricStandardToneThresholdAudiogram
{
    public AudioMetricMeasurementConditions_Type AudMeasurementConditions { get; set; }

    [XmlElement("TonePoints")]
    public TonePoints_Type[] TonePoints { get; set; }
}

[Serializable]
public class HIMSAAudiometricStandardMostComfortableLevel
{
    public AudioMetricMeasurementConditions_Type AudMeasurementConditions { get; set; }

    [XmlElement("TonePoints")]
    public TonePoints_Type[] TonePoints { get; set; }
}

[Serializable]
public class HIMSAAudiometricStandardUncomfortableLevel
{
    public AudioMetricMeasurementConditions_Type AudMeasurementConditions { get; set; }

    [XmlElement("TonePoints")]
    public TonePoints_Type[] TonePoints { get; set; }
}

[Serializable]
public class HIMSAAudiometricStandardSpeechReceptionThresholdAudiogram
{
    public AudioMetricMeasurementConditions_Type AudMeasurementConditions { get; set; }

    [XmlElement("SpeechReceptionPoints")]
    public SpeechScorePoint_Type[] SpeechReceptionPoints { get; set; }
}

[Serializable]
public class HIMSAAudiometricStandardSpeechDiscriminationAudiogram
{
    public AudioMetricMeasurementConditions_Type AudMeasurementConditions { get; set; }

    [XmlElement("SpeechDiscriminationPoints")]
    public SpeechScorePoint_Type[] SpeechDiscriminationPoints { get; set; }
}

[Serializable]
public class HIMSAAudiometricStandardSpeechMostComfortableLevel
{
    public AudioMetricMeasurementConditions_Type AudMeasurementConditions { get; set; }

    public SpeechScorePoint_Type SpeechMostComfortablePoint { get; set; }
}

[Serializable]
public class HIMSAAudiometricStandardSpeechUncomfortableLevel
{
    public AudioMetricMeasurementConditions_Type AudMeasurementConditions { get; set; }

    public SpeechScorePoint_Type SpeechUncomfortablePoint { get; set; }
}

[Serializable]
public class HIMSAAudiometricStandardWeberPoint
{
    public string StimulusFrequency { get; set; }

    public decimal StimulusLevel { get; set; }

    public WeberPointStatus_Type PointStatus { get; set; }
}

/// <summary>Data outside the standard: an information block and any elements beside it.</summary>
[Serializable]
public class HIMSAAudiometricStandardSupplementaryData
{
    public HIMSAAudiometricStandardSupplementaryDataInformation Information { get; set; }

    [XmlAnyElement]
    public XmlElement[] Any { get; set; }
}

[Serializable]
public class HIMSAAudiometricStandardSupplementaryDataInformation
{
    public string Comments { get; set; }

    public string Version { get; set; }
}

/// <summary>
/// How an audiogram was measured. Two conditions are equal when every member is: measurements made
/// the same way share one condition in the standard.
/// </summary>
[Serializable]
public class AudioMetricMeasurementConditions_Type
{
    public AudioMetricMeasurementConditions_TypeStimulusSignalType StimulusSignalType { get; set; }

    public SignalOutput_Type StimulusSignalOutput { get; set; }

    public Transducer_Type StimulusTransducerType { get; set; }

    public AudioMetricMeasurementConditions_TypeStimulusPresentationType StimulusPresentationType { get; set; }

    public dBweighting_Type StimulusdBWeighting { get; set; }

    public AuxiliaryParameter_Type StimulusAuxiliary { get; set; }

    public AudioMetricMeasurementConditions_TypeStimulusSignalType MaskingSignalType { get; set; }

    public SignalOutput_Type MaskingSignalOutput { get; set; }

    public Transducer_Type MaskingTransducerType { get; set; }

    public AudioMetricMeasurementConditions_TypeStimulusPresentationType MaskingPresentationType { get; set; }

    public dBweighting_Type MaskingdBWeighting { get; set; }

    public HearingInstrumentCondition_Type HearingInstrument_1_Condition { get; set; }

    public DeviceSolutions_Type DeviceSolutions { get; set; }

    public SpeechThreshold_Type SpeechThresholdType { get; set; }

    public string WordListName { get; set; }

    public override bool Equals(object obj)
    {
        var other = obj as AudioMetricMeasurementConditions_Type;
        return other != null
               && StimulusSignalType == other.StimulusSignalType
               && StimulusSignalOutput == other.StimulusSignalOutput
               && StimulusTransducerType == other.StimulusTransducerType
               && StimulusPresentationType == other.StimulusPresentationType
               && StimulusdBWeighting == other.StimulusdBWeighting
               && StimulusAuxiliary == other.StimulusAuxiliary
               && MaskingSignalType == other.MaskingSignalType
               && MaskingSignalOutput == other.MaskingSignalOutput
               && MaskingTransducerType == other.MaskingTransducerType
               && MaskingPresentationType == other.MaskingPresentationType
               && MaskingdBWeighting == other.MaskingdBWeighting
               && HearingInstrument_1_Condition == other.HearingInstrument_1_Condition
               && Equals(DeviceSolutions, other.DeviceSolutions)
               && SpeechThresholdType == other.SpeechThresholdType
               && WordListName == other.WordListName;
    }

    public override int GetHashCode()
    {
        return ((int)StimulusSignalOutput * 397) ^ (int)StimulusSignalType ^ ((int)MaskingSignalOutput << 8);
    }
}

[Serializable]
public class DeviceSolutions_Type
{
    public AidedSolutions_Type LeftEarDevice { get; set; }

    public AidedSolutions_Type RightEarDevice { get; set; }

    public override bool Equals(object obj)
    {
        var other = obj as DeviceSolutions_Type;
        return other != null && LeftEarDevice == other.LeftEarDevice && RightEarDevice == other.RightEarDevice;
    }

    public override int GetHashCode()
    {
        return ((int)LeftEarDevice * 397) ^ (int)RightEarDevice;
    }
}

[Serializable]
public class TonePoints_Type
{
    public string StimulusFrequency { get; set; }

    public decimal StimulusLevel { get; set; }

    public PointStatus_Type TonePointStatus { get; set; }

    public string MaskingFrequency { get; set; }

    public decimal MaskingLevel { get; set; }

    [XmlIgnore]
    public bool MaskingLevelSpecified { get; set; }

    public AdditionalMasking_Type AdditionalMaskingPoint { get; set; }
}

[Serializable]
public class AdditionalMasking_Type
{
    public decimal AdditionalStimulusLevel { get; set; }

    public decimal AdditionalMaskingLevel { get; set; }

    public PointStatus_Type AdditionalMaskingPointStatus { get; set; }
}

[Serializable]
public class SpeechScorePoint_Type
{
    public decimal StimulusLevel { get; set; }

    public decimal ScorePercent { get; set; }

    public string NumberOfWords { get; set; }

    public PointStatus_Type SpeechPointStatus { get; set; }

    public decimal MaskingLevel { get; set; }

    [XmlIgnore]
    public bool MaskingLevelSpecified { get; set; }
}

[Serializable]
public class MeasurementNotes_Type
{
    public string AudiometerMakeModel { get; set; }

    public string AudiometerSerialNumber { get; set; }

    public DateTime AudiometerLastCalibration { get; set; }

    [XmlIgnore]
    public bool AudiometerLastCalibrationSpecified { get; set; }

    public string TestMethod { get; set; }

    public string TestReliability { get; set; }
}

[Serializable]
public class FrequenciesUsedForToneAverage_Type
{
    [XmlElement("LeftEar1")]
    public FrequenciesUsedForToneAverage_TypeLeftEar1[] LeftEar1 { get; set; }

    [XmlElement("RightEar1")]
    public FrequenciesUsedForToneAverage_TypeLeftEar1[] RightEar1 { get; set; }
}

public enum FrequenciesUsedForToneAverage_TypeLeftEar1
{
    [XmlEnum("125")] Item125,
    [XmlEnum("250")] Item250,
    [XmlEnum("500")] Item500,
    [XmlEnum("750")] Item750,
    [XmlEnum("1000")] Item1000,
    [XmlEnum("1500")] Item1500,
    [XmlEnum("2000")] Item2000,
    [XmlEnum("3000")] Item3000,
    [XmlEnum("4000")] Item4000,
    [XmlEnum("6000")] Item6000,
    [XmlEnum("8000")] Item8000,
    [XmlEnum("12000")] Item12000,
    [XmlEnum("16000")] Item16000,
    User1
}

public enum AudioMetricMeasurementConditions_TypeStimulusSignalType
{
    Unknown,
    NoSignalApplied,
    PureTone,
    Warble,
    WarbleTone,
    NarrowBandNoise,
    WhiteNoise,
    SpeechNoise,
    Microphone,
    AuxiliarySignal
}

public enum AudioMetricMeasurementConditions_TypeStimulusPresentationType
{
    Unknown,
    Continuous,
    PulsedPresentation
}

public enum SignalOutput_Type
{
    Unknown,
    NoSignalOutput,
    AirConductorLeft,
    AirConductorRight,
    AirConductorBinaural,
    BoneConductorLeft,
    BoneConductorRight,
    BoneConductorBinaural,
    BoneConductorDualChannelStimulus,
    FreeFieldLeft,
    FreeFieldRight,
    FreeFieldBinaural,
    InsertLeft,
    InsertRight,
    InsertDualChannelStimulus,
    InsertPhoneLeft,
    InsertPhoneRight,
    InsertPhoneBinaural,
    TDHLeft,
    TDHRight,
    TDHDualChannelStimulus,
    SoundFieldLeft35dBInputHearingLevel,
    SoundFieldRight35dBInputHearingLevel,
    SoundFieldDualChannelStimulus,
    Ipsilateral,
    Contralateral
}

public enum Transducer_Type
{
    Unknown,
    NoTransducerType,
    TDH39,
    TDH50,
    HDA200,
    HDA280,
    DT48,
    DD45,
    DD65,
    EARTONE3A,
    EARTONE5A,
    Eartone3AABR,
    IP30,
    B71,
    B72,
    B81,
    Beoton,
    Holmberg,
    Holmco_PD81,
    Holmco_PD95,
    User1,
    User2,
    User3
}

public enum PointStatus_Type
{
    Unknown,
    Normal,
    NoResponse,
    AlwaysResponse,
    NotMeasurable,
    DidNotTest,
    CouldNotTest,
    User1,
    User2,
    User3
}

public enum WeberPointStatus_Type
{
    Center,
    Left,
    Right,
    NoResponse
}

public enum HearingInstrumentCondition_Type
{
    Unknown,
    NoCondition,
    UnAided,
    Aided1,
    Aided2,
    User1,
    User2,
    User3
}

public enum AidedSolutions_Type
{
    None,
    EarOccluded,
    AcousticHearingAid,
    BoneConductionHearingAid,
    BoneAnchoredHearingAid,
    CochlearImplant,
    ElectroacousticStimulation,
    MiddleEarImplant,
    AuditoryBrainstemImplant
}

public enum AuxiliaryParameter_Type
{
    Unknown,
    MonoSyllabicWords,
    MonoSyllabicWords_QuickSIN,
    MultiSyllabicWords,
    MultiSyllabicWords_QuickSIN,
    Numerals,
    SentenceMaterial
}

public enum SpeechThreshold_Type
{
    NotUsed,
    SRT,
    SDT
}

public enum dBweighting_Type
{
    HL
}
