using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero
{
    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum EarSide
    {
        Both,
        Left,
        Right,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum Gender
    {
        Male,
        Female,
        Unknown,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum Gradient
    {
        Off,
        Ratio,
        TympWidth,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum Label
    {
        L1,
        L2,
        L3,
        L4,
        Rise,
        Fall,
        Total,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum MeasurementName
    {
        TympStar,
        Norris,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum ModuleModuleName
    {
        [XmlEnum("TympStar Pro")]
        TympStarPro,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum PressureRange
    {
        Normal,
        Wide,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ProbeToneFrequency
    {
        [XmlEnum("226Hz")]
        Item226Hz,
        [XmlEnum("678Hz")]
        Item678Hz,
        [XmlEnum("1000Hz")]
        Item1000Hz,
        [XmlEnum("0Hz")]
        Item0Hz,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexAdmittanceScaling
    {
        [XmlEnum("-.16")]
        Item16,
        [XmlEnum("-.32")]
        Item32,
        [XmlEnum("-.48")]
        Item48,
        [XmlEnum("-.64")]
        Item64,
        [XmlEnum("-.80")]
        Item80,
        [XmlEnum(".16")]
        Item161,
        [XmlEnum(".32")]
        Item321,
        [XmlEnum(".48")]
        Item481,
        [XmlEnum(".64")]
        Item641,
        [XmlEnum(".80")]
        Item801,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexResult
    {
        DNT,
        NS,
        NR,
        Yes,
        Error,
        CNTITH,
        CNTTNF,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexTimeScaling
    {
        [XmlEnum("500ms")]
        Item500ms,
        [XmlEnum("1000ms")]
        Item1000ms,
        [XmlEnum("1500ms")]
        Item1500ms,
        [XmlEnum("2000ms")]
        Item2000ms,
        [XmlEnum("15s")]
        Item15s,
        [XmlEnum("30s")]
        Item30s,
        [XmlEnum("45s")]
        Item45s,
        [XmlEnum("60s")]
        Item60s,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexTiming
    {
        Auto,
        Manual,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexType
    {
        Growth,
        Threshold,
        Decay,
        Latency,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum Stimulus
    {
        None,
        PureTone250,
        PureTone500,
        PureTone1000,
        PureTone2000,
        PureTone4000,
        LowPass,
        HighPass,
        BroadBand,
        External,
        Click,
        NonAcoustic,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum StimulusEar
    {
        Ipsi,
        Contra,
        None,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum StimulusType
    {
        None,
        Pulsed,
        Steady,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum TestDirection
    {
        PositiveToNegative,
        NegativeToPositive,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum TestErrorCode
    {
        NoError,
        UndefinedError,
        ReflexLevelNotFound,
        LevelTooHigh,
        ShoulderBoxNotConected,
        ProbeNotConnected,
        ProbeRemovedFromEarUnderTest,
        PressureCalibrationLevelOutOfRange,
        ProbeNotCalibrated,
        ProbeNotWbtCalibrated,
        PumpLeakingError,
        Blocking,
        BufferOverflow,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum TestType
    {
        Undefined,
        Tympanometry,
        ReflexGrowth,
        ReflexDecay,
        ReflexLatency,
        EtfIntact,
        EtfPerforated,
        Etf3,
        SweptProbeTone,
        Pause,
        WideBandTympanometry,
        WideBandAbsorbance,
        WideBandReflex,
        WideBandPredictors,
        WideBandResearchMode,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum TimeFromStimulus
    {
        On,
        Off,
    }
}

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero
{
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum Admittance
    {
        Y,
        B,
        G,
        BG,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum BaselineConfiguration
    {
        Auto,
        [XmlEnum("Positive Tail")]
        PositiveTail,
        [XmlEnum("Negative Tail")]
        NegativeTail,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum ClientAge
    {
        Adult,
        Infant,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum EarSide
    {
        Both,
        Left,
        Right,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum Gender
    {
        Male,
        Female,
        Unknown,
        Unspecified,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum Gradient
    {
        Off,
        Ratio,
        TympWidth,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum MeasurementType
    {
        None,
        Tympstar,
        Norris,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum ModuleModuleName
    {
        [XmlEnum("TympStar Pro")]
        TympStarPro,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum PressureRange
    {
        Normal,
        Wide,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ProbeToneFrequency
    {
        [XmlEnum("226Hz")]
        Item226Hz,
        [XmlEnum("678Hz")]
        Item678Hz,
        [XmlEnum("1000Hz")]
        Item1000Hz,
        [XmlEnum("0Hz")]
        Item0Hz,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexAdmittanceScaling
    {
        [XmlEnum("-.16")]
        Item16,
        [XmlEnum("-.32")]
        Item32,
        [XmlEnum("-.48")]
        Item48,
        [XmlEnum("-.64")]
        Item64,
        [XmlEnum("-.80")]
        Item80,
        [XmlEnum(".16")]
        Item161,
        [XmlEnum(".32")]
        Item321,
        [XmlEnum(".48")]
        Item481,
        [XmlEnum(".64")]
        Item641,
        [XmlEnum(".80")]
        Item801,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexResult
    {
        NC,
        DNT,
        NS,
        NR,
        Yes,
        Error,
        CNTITH,
        CNTTNF,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexTimeScaling
    {
        [XmlEnum("500ms")]
        Item500ms,
        [XmlEnum("1000ms")]
        Item1000ms,
        [XmlEnum("1500ms")]
        Item1500ms,
        [XmlEnum("2000ms")]
        Item2000ms,
        [XmlEnum("15s")]
        Item15s,
        [XmlEnum("30s")]
        Item30s,
        [XmlEnum("45s")]
        Item45s,
        [XmlEnum("60s")]
        Item60s,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexTiming
    {
        Auto,
        Manual,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum ReflexType
    {
        Growth,
        Threshold,
        Decay,
        Latency,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum Stimulus
    {
        None,
        PureTone250,
        PureTone500,
        PureTone1000,
        PureTone2000,
        PureTone4000,
        LowPass,
        HighPass,
        BroadBand,
        External,
        Click,
        [XmlEnum("Non-Acoustic")]
        NonAcoustic,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum StimulusEar
    {
        Ipsi,
        Contra,
        None,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum StimulusType
    {
        None,
        Pulsed,
        Steady,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum TestDataContralateralEarSide
    {
        Probe,
        Stimulus,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum TestDirection
    {
        PositiveToNegative,
        NegativeToPositive,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum TestErrorCode
    {
        NoError,
        UndefinedError,
        ReflexLevelNotFound,
        LevelTooHigh,
        ShoulderBoxNotConected,
        ProbeNotConnected,
        ProbeRemovedFromEarUnderTest,
        PressureCalibrationLevelOutOfRange,
        ProbeNotCalibrated,
        ProbeNotWbtCalibrated,
        PumpLeakingError,
        Blocking,
        BufferOverflow,
        CalibrationOutOfRange,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum TestType
    {
        Undefined,
        Tympanometry,
        ReflexFixedIntensity,
        ReflexGrowth,
        ReflexDecay,
        ReflexLatency,
        EtfIntact,
        EtfPerforated,
        Etf3,
        SweptProbeTone,
        MultiHz,
        WideBandTympanometry,
        WideBandAbsorbance,
        WideBandReflex,
        WideBandPredictors,
        WideBandResearchMode,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRoot(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public enum TimeFromStimulus
    {
        On,
        Off,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum WbGraphType
    {
        None,
        Absorbance,
        Reflectance,
    }
}
