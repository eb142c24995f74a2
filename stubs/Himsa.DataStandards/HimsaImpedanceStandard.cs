// Stand-in for the HIMSA acoustic impedance data standard classes (impedance formats 500/501,
// generated from HIMSA's schema and not served), with only the members that the Noah module's
// converters use. They serialize for real with XmlSerializer; element names are the member names,
// in no namespace. Numbers that the standard holds as text stay text here.
using System;
using System.Xml.Serialization;

/// <summary>
/// Maps the impedance measurement XML onto plain classes for XmlSerializer. A complete measurement
/// holds repeated tympanogram and reflex tests, and at most one Eustachian tube test of each kind.
/// Arrays marked XmlElement are written as repeated elements with no wrapping element, and an
/// absent one reads back as null. Result and TimeBase are value types, so XmlSerializer writes them
/// only when their Specified flag is true, and sets that flag when it reads them.
/// </summary>
[Serializable]
[XmlRoot("AcousticImpedanceCompleteMeasurement")]
public class AcousticImpedanceCompleteMeasurement
{
    [XmlElement("TympanogramTest")]
    public TympanogramTest_Type[] TympanogramTest { get; set; }

    [XmlElement("ReflexTest")]
    public ReflexTest_Type[] ReflexTest { get; set; }

    public EustachianTubeFunctionIntactEarDrumTest EustachianTubeFunctionIntactEarDrumTest { get; set; }

    public EustachianTubeFunctionPerforatedEarDrumTest EustachianTubeFunctionPerforatedEarDrumTest { get; set; }
}

[Serializable]
public class TympanogramTest_Type
{
    public TympanogramMeasurementConditions_Type MeasurementCondition { get; set; }

    public ComplianceCurve_Type ComplianceCurve { get; set; }

    public Compliance_Type CanalVolume { get; set; }

    public Compliance_Type MaximumCompliance { get; set; }

    public Gradient_Type Gradient { get; set; }

    public string Pressure { get; set; }

    public TympanogramResult_Type Result { get; set; }

    [XmlIgnore]
    public bool ResultSpecified { get; set; }
}

[Serializable]
public class TympanogramMeasurementConditions_Type
{
    public string ProbeFrequency { get; set; }

    public RecordingMode_Type RecordMode { get; set; }

    public string SweepSpeed { get; set; }
}

[Serializable]
public class ReflexTest_Type
{
    public ImpedanceMeasurementCondition_Type ImpedanceMeasurementCondition { get; set; }

    public ReflexCurve_Type ReflexCurve { get; set; }

    public string ResultOfReflexTest { get; set; }
}

[Serializable]
public class ImpedanceMeasurementCondition_Type
{
    public ReflexTestType_Type TestType { get; set; }

    public string ProbeFrequency { get; set; }

    public SignalOutput_Type SignalOutput { get; set; }

    public SignalType_Type SignalType { get; set; }

    public string Frequency { get; set; }

    public decimal SignalLevel { get; set; }

    public string Pressure { get; set; }

    public Compliance_Type CanalVolume { get; set; }
}

[Serializable]
public class ReflexCurve_Type
{
    public ComplianceUnit_Type ComplianceUnit { get; set; }

    [XmlElement("ReflexPoint")]
    public ReflexPoint_Type[] ReflexPoint { get; set; }
}

[Serializable]
public class ReflexPoint_Type
{
    public decimal Time { get; set; }

    public ComplianceValue_Type Compliance { get; set; }
}

[Serializable]
public class ComplianceCurve_Type
{
    public ComplianceUnit_Type ComplianceUnit { get; set; }

    [XmlElement("CompliancePoint")]
    public CompliancePoint_Type[] CompliancePoint { get; set; }
}

[Serializable]
public class CompliancePoint_Type
{
    public string Pressure { get; set; }

    public ComplianceValue_Type Compliance { get; set; }
}

[Serializable]
public class Compliance_Type
{
    public ComplianceUnit_Type ComplianceUnit { get; set; }

    public ComplianceValue_Type ComplianceValue { get; set; }
}

/// <summary>The units of a value's two arguments (magnitude and phase).</summary>
[Serializable]
public class ComplianceUnit_Type
{
    public Unit_Type ArgumentUnit1 { get; set; }

    public Unit_Type ArgumentUnit2 { get; set; }
}

/// <summary>A value's two arguments (magnitude and phase), as whole numbers in text.</summary>
[Serializable]
public class ComplianceValue_Type
{
    public string ArgumentCompliance1 { get; set; }

    public string ArgumentCompliance2 { get; set; }
}

[Serializable]
public class Gradient_Type
{
    public Unit_Type GradientUnit { get; set; }

    public ComplianceValue_Type GradientValue { get; set; }
}

[Serializable]
public class PressurePoint_Type
{
    public string Pressure { get; set; }

    public decimal Time { get; set; }
}

[Serializable]
public class EustachianTubeFunctionIntactEarDrumTest
{
    public TympanogramMeasurementConditions_Type MeasurementCondition { get; set; }

    [XmlElement("ComplianceCurve")]
    public ComplianceCurve_Type[] ComplianceCurve { get; set; }

    [XmlElement("Pressure")]
    public string[] Pressure { get; set; }

    public Compliance_Type CanalVolume { get; set; }
}

[Serializable]
public class EustachianTubeFunctionPerforatedEarDrumTest
{
    [XmlElement("PressurePoint")]
    public PressurePoint_Type[] PressurePoint { get; set; }

    [XmlElement("OpenPoint")]
    public string[] OpenPoint { get; set; }

    [XmlElement("ClosePoint")]
    public string[] ClosePoint { get; set; }

    public decimal TimeBase { get; set; }

    [XmlIgnore]
    public bool TimeBaseSpecified { get; set; }
}

/// <summary>The tympanogram type: the letter, then its subtype where there is one.</summary>
public enum TympanogramResult_Type
{
    A,
    As,
    Ad,
    B,
    C
}

public enum RecordingMode_Type
{
    Compensated,
    NonCompensated
}

public enum Unit_Type
{
    CubicCentimetrer,
    MilliLiter,
    MilliMho,
    DekaPascal,
    Degree
}

public enum SignalType_Type
{
    PureTone,
    BroadBandNoise,
    LowPassNoise,
    HighPassNoise,
    NarrowBandNoise,
    MultiTone
}

public enum ReflexTestType_Type
{
    Reflex,
    FixedLevel,
    AutoThresholdSearch,
    UpDown,
    SimpsonChristie,
    Decay,
    Sequence,
    Multiplexed
}
