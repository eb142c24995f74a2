namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum Admittance
    {

        /// <remarks/>
        Y,

        /// <remarks/>
        B,

        /// <remarks/>
        G,

        /// <remarks/>
        BG,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum EarSide
    {

        /// <remarks/>
        Both,

        /// <remarks/>
        Left,

        /// <remarks/>
        Right,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum Gender
    {

        /// <remarks/>
        Male,

        /// <remarks/>
        Female,

        /// <remarks/>
        Unknown,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum Gradient
    {

        /// <remarks/>
        Off,

        /// <remarks/>
        Ratio,

        /// <remarks/>
        TympWidth,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum Label
    {

        /// <remarks/>
        P1,

        /// <remarks/>
        P2,

        /// <remarks/>
        P3,

        /// <remarks/>
        P4,

        /// <remarks/>
        Rise,

        /// <remarks/>
        Fall,

        /// <remarks/>
        Total,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum MeasurementType
    {

        /// <remarks/>
        None,

        /// <remarks/>
        Tympstar,

        /// <remarks/>
        Norris,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum ModuleModuleName
    {

        /// <remarks/>
        [XmlEnumAttribute("TympStar Pro")]
        TympStarPro,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum PressureRange
    {

        /// <remarks/>
        Normal,

        /// <remarks/>
        Wide,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum ProbeToneFrequency
    {

        /// <remarks/>
        [XmlEnumAttribute("226Hz")]
        Item226Hz,

        /// <remarks/>
        [XmlEnumAttribute("678Hz")]
        Item678Hz,

        /// <remarks/>
        [XmlEnumAttribute("1000Hz")]
        Item1000Hz,

        /// <remarks/>
        [XmlEnumAttribute("0Hz")]
        Item0Hz,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum ReflexAdmittanceScaling
    {

        /// <remarks/>
        [XmlEnumAttribute("-.16")]
        Item16,

        /// <remarks/>
        [XmlEnumAttribute("-.32")]
        Item32,

        /// <remarks/>
        [XmlEnumAttribute("-.48")]
        Item48,

        /// <remarks/>
        [XmlEnumAttribute("-.64")]
        Item64,

        /// <remarks/>
        [XmlEnumAttribute("-.80")]
        Item80,

        /// <remarks/>
        [XmlEnumAttribute(".16")]
        Item161,

        /// <remarks/>
        [XmlEnumAttribute(".32")]
        Item321,

        /// <remarks/>
        [XmlEnumAttribute(".48")]
        Item481,

        /// <remarks/>
        [XmlEnumAttribute(".64")]
        Item641,

        /// <remarks/>
        [XmlEnumAttribute(".80")]
        Item801,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum ReflexResult
    {

        /// <remarks/>
        DNT,

        /// <remarks/>
        NS,

        /// <remarks/>
        NR,

        /// <remarks/>
        Yes,

        /// <remarks/>
        Error,
        
        /// <remarks/>
        CNTITH,
        
        /// <remarks/>
        CNTTNF,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum ReflexTimeScaling
    {

        /// <remarks/>
        [XmlEnumAttribute("500ms")]
        Item500ms,

        /// <remarks/>
        [XmlEnumAttribute("1000ms")]
        Item1000ms,

        /// <remarks/>
        [XmlEnumAttribute("1500ms")]
        Item1500ms,

        /// <remarks/>
        [XmlEnumAttribute("2000ms")]
        Item2000ms,

        /// <remarks/>
        [XmlEnumAttribute("15s")]
        Item15s,

        /// <remarks/>
        [XmlEnumAttribute("30s")]
        Item30s,

        /// <remarks/>
        [XmlEnumAttribute("45s")]
        Item45s,

        /// <remarks/>
        [XmlEnumAttribute("60s")]
        Item60s,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum ReflexTiming
    {

        /// <remarks/>
        Auto,

        /// <remarks/>
        Manual,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum ReflexType
    {

        /// <remarks/>
        Growth,

        /// <remarks/>
        Threshold,

        /// <remarks/>
        Decay,

        /// <remarks/>
        Latency,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum Stimulus
    {

        /// <remarks/>
        None,

        /// <remarks/>
        PureTone250,

        /// <remarks/>
        PureTone500,

        /// <remarks/>
        PureTone1000,

        /// <remarks/>
        PureTone2000,

        /// <remarks/>
        PureTone4000,

        /// <remarks/>
        LowPass,

        /// <remarks/>
        HighPass,

        /// <remarks/>
        BroadBand,

        /// <remarks/>
        External,

        /// <remarks/>
        Click,

        /// <remarks/>
        [XmlEnumAttribute("Non-Acoustic")]
        NonAcoustic,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum StimulusEar
    {

        /// <remarks/>
        Ipsi,

        /// <remarks/>
        Contra,

        /// <remarks/>
        None,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum StimulusType
    {

        /// <remarks/>
        None,

        /// <remarks/>
        Pulsed,

        /// <remarks/>
        Steady,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum TestDataContralateralEarSide
    {

        /// <remarks/>
        Probe,

        /// <remarks/>
        Stimulus,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum TestDirection
    {

        /// <remarks/>
        PositiveToNegative,

        /// <remarks/>
        NegativeToPositive,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum TestErrorCode
    {

        /// <remarks/>
        NoError,

        /// <remarks/>
        UndefinedError,

        /// <remarks/>
        ReflexLevelNotFound,

        /// <remarks/>
        LevelTooHigh,

        /// <remarks/>
        ShoulderBoxNotConected,

        /// <remarks/>
        ProbeNotConnected,

        /// <remarks/>
        ProbeRemovedFromEarUnderTest,

        /// <remarks/>
        PressureCalibrationLevelOutOfRange,

        /// <remarks/>
        ProbeNotCalibrated,

        /// <remarks/>
        ProbeNotWbtCalibrated,

        /// <remarks/>
        PumpLeakingError,

        /// <remarks/>
        Blocking,
        
        /// <remarks/>
        BufferOverflow,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum TestType
    {

        /// <remarks/>
        Undefined,

        /// <remarks/>
        Tympanometry,

        /// <remarks/>
        ReflexGrowth,

        /// <remarks/>
        ReflexDecay,

        /// <remarks/>
        ReflexLatency,

        /// <remarks/>
        EtfIntact,

        /// <remarks/>
        EtfPerforated,

        /// <remarks/>
        Etf3,

        /// <remarks/>
        SweptProbeTone,

        /// <remarks/>
        Pause,

        /// <remarks/>
        WideBandTympanometry,

        /// <remarks/>
        WideBandAbsorbance,

        /// <remarks/>
        WideBandReflex,

        /// <remarks/>
        WideBandPredictors,

        /// <remarks/>
        WideBandResearchMode,
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public enum TimeFromStimulus
    {

        /// <remarks/>
        On,

        /// <remarks/>
        Off,
    }
}
