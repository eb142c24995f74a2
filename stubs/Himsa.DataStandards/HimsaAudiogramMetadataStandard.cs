// Stand-in for the HIMSA audiogram metadata data standard classes (format 500, generated from
// HIMSA's schema and not served), with only the members that the Noah module's converters use.
// They serialize for real with XmlSerializer; element names are the member names, in no namespace,
// and a choice is written as the element named for the choice taken.
using System;
using System.Xml.Serialization;

[Serializable]
[XmlRoot("HIMSAAudiogramMetadataStandard")]
public class HIMSAAudiogramMetadataStandard
{
    [XmlElement("AudiogramClassifications")]
    public HIMSAAudiogramMetadataStandardAudiogramClassifications[] AudiogramClassifications { get; set; }

    [XmlElement("PredictedAccuracies")]
    public HIMSAAudiogramMetadataStandardPredictedAccuracies[] PredictedAccuracies { get; set; }

    public bool AutomatedMeasurement { get; set; }

    [XmlIgnore]
    public bool AutomatedMeasurementSpecified { get; set; }
}

[Serializable]
public class HIMSAAudiogramMetadataStandardAudiogramClassifications
{
    [XmlElement("AMCLASS", typeof(HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASS))]
    public object Item { get; set; }
}

[Serializable]
public class HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASS
{
    public AMCLASS_Type LeftEar { get; set; }

    public AMCLASS_Type RightEar { get; set; }

    public HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry Symmetry { get; set; }

    [XmlIgnore]
    public bool SymmetrySpecified { get; set; }
}

public enum HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry
{
    SymmetricalHearingLoss,
    ASymmetricalHearingLoss
}

[Serializable]
public class AMCLASS_Type
{
    public AMCLASS_TypeConfigurationSeverityChoice ConfigurationSeverityChoice { get; set; }

    public AMCLASS_TypeSiteOfLesion SiteOfLesion { get; set; }
}

/// <summary>Normal hearing (true), or the configuration of the loss with its severity.</summary>
[Serializable]
public class AMCLASS_TypeConfigurationSeverityChoice
{
    [XmlElement("NormalHearing", typeof(bool))]
    [XmlElement("FlatHearingLoss", typeof(AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss))]
    [XmlElement("SlopingHearingLoss", typeof(AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss))]
    [XmlElement("RisingHearingLoss", typeof(AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss))]
    [XmlElement("PeakedHearingLoss", typeof(AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss))]
    [XmlElement("TroughShapedHearingLoss", typeof(AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss))]
    [XmlElement("Other", typeof(AMCLASS_TypeConfigurationSeverityChoiceOther))]
    public object Item { get; set; }
}

public enum AMCLASS_TypeSiteOfLesion
{
    Conductive,
    Sensorineural,
    Mixed,
    SensorineuralOrMixed
}

public enum AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss
{
    Mild,
    Moderate,
    Severe,
    Profound
}

public enum AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss
{
    NormalMild,
    NormalModerate,
    NormalSevere,
    MildModerate,
    MildSevere,
    ModerateSevere,
    Profound
}

public enum AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss
{
    MildNormal,
    ModerateNormal,
    ModerateMild,
    SevereNormal,
    SevereMild,
    SevereModerate,
    ProfoundSevere,
    Profound
}

public enum AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss
{
    Mild,
    Moderate,
    Severe
}

public enum AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss
{
    Mild,
    Moderate,
    Severe
}

public enum AMCLASS_TypeConfigurationSeverityChoiceOther
{
    Mild,
    Moderate,
    Severe
}

[Serializable]
public class HIMSAAudiogramMetadataStandardPredictedAccuracies
{
    [XmlElement("Qualind", typeof(HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind))]
    [XmlElement("NonStandardized", typeof(HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized))]
    public object Item { get; set; }
}

[Serializable]
public class HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind
{
    public HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue DefinedValue { get; set; }
}

public enum HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue
{
    Good,
    Fair,
    Poor
}

/// <summary>An accuracy outside the QUALIND scale: a defined value or free text.</summary>
[Serializable]
public class HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized
{
    [XmlElement("DefinedValue", typeof(HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue))]
    [XmlElement("FreeText", typeof(string))]
    public object Item { get; set; }
}

public enum HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue
{
    Good,
    Fair,
    Poor
}
