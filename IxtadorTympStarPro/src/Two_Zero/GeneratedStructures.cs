namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class EtfPatulousData {
        private EarSide earSideField;

        private ProbeToneFrequency probeToneFrequencyField;

        private Stimulus stimulusField;

        private StimulusEar stimulusEarField;

        private double intensityLevelField;

        private double pressureField;

        private int onTimeField;

        private int offTimeField;

        private string peakField;

        private string pointsField;

        private int preStimulusTimeField;

        private string decayField;

        private TestConditionType testConditionTypeField;

        private string guidField;

        private System.DateTime testTimeField;

        /// <remarks/>
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }

        /// <remarks/>
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }

        /// <remarks/>
        public Stimulus Stimulus {
            get {
                return this.stimulusField;
            }
            set {
                this.stimulusField = value;
            }
        }

        /// <remarks/>
        public StimulusEar StimulusEar {
            get {
                return this.stimulusEarField;
            }
            set {
                this.stimulusEarField = value;
            }
        }

        /// <remarks/>
        public double IntensityLevel {
            get {
                return this.intensityLevelField;
            }
            set {
                this.intensityLevelField = value;
            }
        }

        /// <remarks/>
        public double Pressure {
            get {
                return this.pressureField;
            }
            set {
                this.pressureField = value;
            }
        }

        /// <remarks/>
        public int OnTime {
            get {
                return this.onTimeField;
            }
            set {
                this.onTimeField = value;
            }
        }

        /// <remarks/>
        public int OffTime {
            get {
                return this.offTimeField;
            }
            set {
                this.offTimeField = value;
            }
        }

        /// <remarks/>
        public string Peak {
            get {
                return this.peakField;
            }
            set {
                this.peakField = value;
            }
        }

        /// <remarks/>
        public string Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }

        /// <remarks/>
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
            }
        }

        /// <remarks/>
        public string Decay {
            get {
                return this.decayField;
            }
            set {
                this.decayField = value;
            }
        }

        /// <remarks/>
        public TestConditionType TestConditionType {
            get {
                return this.testConditionTypeField;
            }
            set {
                this.testConditionTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime TestTime {
            get {
                return this.testTimeField;
            }
            set {
                this.testTimeField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TestConditionType {

        private string typeField;

        private string labelField;

        private string abbreviatedlabelField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string abbreviatedlabel {
            get {
                return this.abbreviatedlabelField;
            }
            set {
                this.abbreviatedlabelField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class Module {
        private string moduleVersionField;

        private ModuleModuleName moduleNameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ModuleVersion {
            get {
                return this.moduleVersionField;
            }
            set {
                this.moduleVersionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ModuleModuleName ModuleName {
            get {
                return this.moduleNameField;
            }
            set {
                this.moduleNameField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TestDataSettings {
        private TestDataContralateralEarSide testDataContralateralEarSideField;

        private bool testDataContralateralEarSideFieldSpecified;

        private ScreenerDataSettings screenerDataSettingsField;

        private TympanometryDataSettings tympanometryDataSettingsField;

        private ReflexDataSettings reflexDataSettingsField;

        private ReflexDecayDataSettings reflexDecayDataSettingsField;

        private ReflexLatencyDataSettings reflexLatencyDataSettingsField;

        private EtfPatulousDataSettings etfPatulousDataSettingsField;

        /// <remarks/>
        public TestDataContralateralEarSide TestDataContralateralEarSide {
            get {
                return this.testDataContralateralEarSideField;
            }
            set {
                this.testDataContralateralEarSideField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TestDataContralateralEarSideSpecified {
            get {
                return this.testDataContralateralEarSideFieldSpecified;
            }
            set {
                this.testDataContralateralEarSideFieldSpecified = value;
            }
        }

        /// <remarks/>
        public ScreenerDataSettings ScreenerDataSettings {
            get {
                return this.screenerDataSettingsField;
            }
            set {
                this.screenerDataSettingsField = value;
            }
        }

        /// <remarks/>
        public TympanometryDataSettings TympanometryDataSettings {
            get {
                return this.tympanometryDataSettingsField;
            }
            set {
                this.tympanometryDataSettingsField = value;
            }
        }

        /// <remarks/>
        public ReflexDataSettings ReflexDataSettings {
            get {
                return this.reflexDataSettingsField;
            }
            set {
                this.reflexDataSettingsField = value;
            }
        }

        /// <remarks/>
        public ReflexDecayDataSettings ReflexDecayDataSettings {
            get {
                return this.reflexDecayDataSettingsField;
            }
            set {
                this.reflexDecayDataSettingsField = value;
            }
        }

        /// <remarks/>
        public ReflexLatencyDataSettings ReflexLatencyDataSettings {
            get {
                return this.reflexLatencyDataSettingsField;
            }
            set {
                this.reflexLatencyDataSettingsField = value;
            }
        }

        /// <remarks/>
        public EtfPatulousDataSettings EtfPatulousDataSettings {
            get {
                return this.etfPatulousDataSettingsField;
            }
            set {
                this.etfPatulousDataSettingsField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ScreenerDataSettings {
        private ScreenerDataSettingsTympanometryDataSettings tympanometryDataSettingsField;

        /// <remarks/>
        public ScreenerDataSettingsTympanometryDataSettings TympanometryDataSettings {
            get {
                return this.tympanometryDataSettingsField;
            }
            set {
                this.tympanometryDataSettingsField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public partial class ScreenerDataSettingsTympanometryDataSettings {
        private Gradient gradientField;

        /// <remarks/>
        public Gradient Gradient {
            get {
                return this.gradientField;
            }
            set {
                this.gradientField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TympanometryDataSettings {
        private Gradient gradientField;

        /// <remarks/>
        public Gradient Gradient {
            get {
                return this.gradientField;
            }
            set {
                this.gradientField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexDataSettings {
        private int preStimulusTimeField;

        private TimeScaling[] timeScalingsField;

        private AdmittanceScaling[] admittanceScalingsField;

        private Admittance admittanceField;

        private int clickRateField;

        /// <remarks/>
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings {
            get {
                return this.timeScalingsField;
            }
            set {
                this.timeScalingsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings {
            get {
                return this.admittanceScalingsField;
            }
            set {
                this.admittanceScalingsField = value;
            }
        }

        /// <remarks/>
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }

        /// <remarks/>
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexDecayDataSettings {
        private int preStimulusTimeField;

        private TimeScaling[] timeScalingsField;

        private AdmittanceScaling[] admittanceScalingsField;

        private Admittance admittanceField;

        private int clickRateField;

        /// <remarks/>
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings {
            get {
                return this.timeScalingsField;
            }
            set {
                this.timeScalingsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings {
            get {
                return this.admittanceScalingsField;
            }
            set {
                this.admittanceScalingsField = value;
            }
        }

        /// <remarks/>
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }

        /// <remarks/>
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexLatencyDataSettings {
        private int preStimulusTimeField;

        private TimeScaling[] timeScalingsField;

        private AdmittanceScaling[] admittanceScalingsField;

        private Admittance admittanceField;

        private int clickRateField;

        private string measurementProtocolField;

        /// <remarks/>
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings {
            get {
                return this.timeScalingsField;
            }
            set {
                this.timeScalingsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings {
            get {
                return this.admittanceScalingsField;
            }
            set {
                this.admittanceScalingsField = value;
            }
        }

        /// <remarks/>
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }

        /// <remarks/>
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }

        /// <remarks/>
        public string MeasurementProtocol {
            get {
                return this.measurementProtocolField;
            }
            set {
                this.measurementProtocolField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class EtfPatulousDataSettings {
        private int preStimulusTimeField;

        private TimeScaling[] timeScalingsField;

        private AdmittanceScaling[] admittanceScalingsField;

        private Admittance admittanceField;

        private int clickRateField;

        /// <remarks/>
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings {
            get {
                return this.timeScalingsField;
            }
            set {
                this.timeScalingsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings {
            get {
                return this.admittanceScalingsField;
            }
            set {
                this.admittanceScalingsField = value;
            }
        }

        /// <remarks/>
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }

        /// <remarks/>
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TestDataSet {
        private TympanometryDataGroup[] tympanometryDataSetField;

        private ReflexDataGroup[] reflexDataSetField;

        private ReflexDecayDataGroup[] reflexDecayDataSetField;

        private ReflexLatencyDataGroup[] reflexLatencyDataSetField;

        private EtfPerforatedData[] etfPerforatedDataSetField;

        private EtfIntactDataGroup[] etfIntactDataSetField;

        private EtfPatulousDataGroup[] etfPatulousDataSetField;

        private MultiHzDataGroup[] multiHzDataSetField;

        private WbTympDataSet wbTympDataSetField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("TympanometryDataGroup", IsNullable=false)]
        public TympanometryDataGroup[] TympanometryDataSet {
            get {
                return this.tympanometryDataSetField;
            }
            set {
                this.tympanometryDataSetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDataGroup", IsNullable=false)]
        public ReflexDataGroup[] ReflexDataSet {
            get {
                return this.reflexDataSetField;
            }
            set {
                this.reflexDataSetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDecayDataGroup", IsNullable=false)]
        public ReflexDecayDataGroup[] ReflexDecayDataSet {
            get {
                return this.reflexDecayDataSetField;
            }
            set {
                this.reflexDecayDataSetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexLatencyDataGroup", IsNullable=false)]
        public ReflexLatencyDataGroup[] ReflexLatencyDataSet {
            get {
                return this.reflexLatencyDataSetField;
            }
            set {
                this.reflexLatencyDataSetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("EtfPerforatedData", IsNullable=false)]
        public EtfPerforatedData[] EtfPerforatedDataSet {
            get {
                return this.etfPerforatedDataSetField;
            }
            set {
                this.etfPerforatedDataSetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("EtfIntactDataGroup", IsNullable=false)]
        public EtfIntactDataGroup[] EtfIntactDataSet {
            get {
                return this.etfIntactDataSetField;
            }
            set {
                this.etfIntactDataSetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("EtfPatulousDataGroup", IsNullable=false)]
        public EtfPatulousDataGroup[] EtfPatulousDataSet {
            get {
                return this.etfPatulousDataSetField;
            }
            set {
                this.etfPatulousDataSetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("MultiHzDataGroup", IsNullable=false)]
        public MultiHzDataGroup[] MultiHzDataSet {
            get {
                return this.multiHzDataSetField;
            }
            set {
                this.multiHzDataSetField = value;
            }
        }

        /// <remarks/>
        public WbTympDataSet WbTympDataSet {
            get {
                return this.wbTympDataSetField;
            }
            set {
                this.wbTympDataSetField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TympanometryDataGroup {
        private EarSide earSideField;

        private ProbeToneFrequency probeToneFrequencyField;

        private bool markedField;

        private TestErrorCode testErrorCodeField;

        private TestType testTypeField;

        private int sweepRateField;

        private PressureRange pressureRangeField;

        private bool autoSequenceField;

        private string currentTympDataField;

        private bool compensatedField;

        private Admittance admittanceField;

        private BaselineConfiguration baselineConfigurationField;

        private DataScaling dataScalingField;

        private TympanometryData[] itemsField;

        private string guidField;

        private System.DateTime testTimeField;

        /// <remarks/>
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }

        /// <remarks/>
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }

        /// <remarks/>
        public bool Marked {
            get {
                return this.markedField;
            }
            set {
                this.markedField = value;
            }
        }

        /// <remarks/>
        public TestErrorCode TestErrorCode {
            get {
                return this.testErrorCodeField;
            }
            set {
                this.testErrorCodeField = value;
            }
        }

        /// <remarks/>
        public TestType TestType {
            get {
                return this.testTypeField;
            }
            set {
                this.testTypeField = value;
            }
        }

        /// <remarks/>
        public int SweepRate {
            get {
                return this.sweepRateField;
            }
            set {
                this.sweepRateField = value;
            }
        }

        /// <remarks/>
        public PressureRange PressureRange {
            get {
                return this.pressureRangeField;
            }
            set {
                this.pressureRangeField = value;
            }
        }

        /// <remarks/>
        public bool AutoSequence {
            get {
                return this.autoSequenceField;
            }
            set {
                this.autoSequenceField = value;
            }
        }

        /// <remarks/>
        public string CurrentTympData {
            get {
                return this.currentTympDataField;
            }
            set {
                this.currentTympDataField = value;
            }
        }

        /// <remarks/>
        public bool Compensated {
            get {
                return this.compensatedField;
            }
            set {
                this.compensatedField = value;
            }
        }

        /// <remarks/>
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }

        /// <remarks/>
        public BaselineConfiguration BaselineConfiguration {
            get {
                return this.baselineConfigurationField;
            }
            set {
                this.baselineConfigurationField = value;
            }
        }

        /// <remarks/>
        public DataScaling DataScaling {
            get {
                return this.dataScalingField;
            }
            set {
                this.dataScalingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("TympanometryData", IsNullable=false)]
        public TympanometryData[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime TestTime {
            get {
                return this.testTimeField;
            }
            set {
                this.testTimeField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexDataGroup {
        private EarSide earSideField;

        private TestErrorCode testErrorCodeField;

        private ReflexType reflexTypeField;

        private Stimulus stimulusField;

        private StimulusEar stimulusEarField;

        private StimulusType stimulusTypeField;

        private int clickRateField;

        private ProbeToneFrequency probeToneFrequencyField;

        private string thresholdField;

        private bool thresholdSeekField;

        private ReflexResult reflexResultField;

        private bool autoSequenceField;

        private ReflexTiming reflexTimingField;

        private double startIntensityField;

        private bool startIntensityFieldSpecified;

        private double stopIntensityField;

        private bool stopIntensityFieldSpecified;

        private double thresholdLevelField;

        private string testIdField;

        private ReflexData[] itemsField;

        private Inversion[] inversionsField;

        private string guidField;

        private System.DateTime testTimeField;

        /// <remarks/>
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }

        /// <remarks/>
        public TestErrorCode TestErrorCode {
            get {
                return this.testErrorCodeField;
            }
            set {
                this.testErrorCodeField = value;
            }
        }

        /// <remarks/>
        public ReflexType ReflexType {
            get {
                return this.reflexTypeField;
            }
            set {
                this.reflexTypeField = value;
            }
        }

        /// <remarks/>
        public Stimulus Stimulus {
            get {
                return this.stimulusField;
            }
            set {
                this.stimulusField = value;
            }
        }

        /// <remarks/>
        public StimulusEar StimulusEar {
            get {
                return this.stimulusEarField;
            }
            set {
                this.stimulusEarField = value;
            }
        }

        /// <remarks/>
        public StimulusType StimulusType {
            get {
                return this.stimulusTypeField;
            }
            set {
                this.stimulusTypeField = value;
            }
        }

        /// <remarks/>
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }

        /// <remarks/>
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }

        /// <remarks/>
        public string Threshold {
            get {
                return this.thresholdField;
            }
            set {
                this.thresholdField = value;
            }
        }

        /// <remarks/>
        public bool ThresholdSeek {
            get {
                return this.thresholdSeekField;
            }
            set {
                this.thresholdSeekField = value;
            }
        }

        /// <remarks/>
        public ReflexResult ReflexResult {
            get {
                return this.reflexResultField;
            }
            set {
                this.reflexResultField = value;
            }
        }

        /// <remarks/>
        public bool AutoSequence {
            get {
                return this.autoSequenceField;
            }
            set {
                this.autoSequenceField = value;
            }
        }

        /// <remarks/>
        public ReflexTiming ReflexTiming {
            get {
                return this.reflexTimingField;
            }
            set {
                this.reflexTimingField = value;
            }
        }

        /// <remarks/>
        public double StartIntensity {
            get {
                return this.startIntensityField;
            }
            set {
                this.startIntensityField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartIntensitySpecified {
            get {
                return this.startIntensityFieldSpecified;
            }
            set {
                this.startIntensityFieldSpecified = value;
            }
        }

        /// <remarks/>
        public double StopIntensity {
            get {
                return this.stopIntensityField;
            }
            set {
                this.stopIntensityField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StopIntensitySpecified {
            get {
                return this.stopIntensityFieldSpecified;
            }
            set {
                this.stopIntensityFieldSpecified = value;
            }
        }

        /// <remarks/>
        public double ThresholdLevel {
            get {
                return this.thresholdLevelField;
            }
            set {
                this.thresholdLevelField = value;
            }
        }

        /// <remarks/>
        public string TestId {
            get {
                return this.testIdField;
            }
            set {
                this.testIdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexData", IsNullable=false)]
        public ReflexData[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Inversion", IsNullable=false)]
        public Inversion[] Inversions {
            get {
                return this.inversionsField;
            }
            set {
                this.inversionsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime TestTime {
            get {
                return this.testTimeField;
            }
            set {
                this.testTimeField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexDecayDataGroup {
        private EarSide earSideField;

        private ProbeToneFrequency probeToneFrequencyField;

        private TestErrorCode testErrorCodeField;

        private Inversion[] inversionsField;

        private int clickRateField;

        private ReflexResult reflexResultField;

        private bool autoSequenceField;

        private ReflexDecayData[] itemsField;

        private string guidField;

        private System.DateTime testTimeField;

        /// <remarks/>
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }

        /// <remarks/>
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }

        /// <remarks/>
        public TestErrorCode TestErrorCode {
            get {
                return this.testErrorCodeField;
            }
            set {
                this.testErrorCodeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Inversion", IsNullable=false)]
        public Inversion[] Inversions {
            get {
                return this.inversionsField;
            }
            set {
                this.inversionsField = value;
            }
        }

        /// <remarks/>
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }

        /// <remarks/>
        public ReflexResult ReflexResult {
            get {
                return this.reflexResultField;
            }
            set {
                this.reflexResultField = value;
            }
        }

        /// <remarks/>
        public bool AutoSequence {
            get {
                return this.autoSequenceField;
            }
            set {
                this.autoSequenceField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDecayData", IsNullable=false)]
        public ReflexDecayData[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime TestTime {
            get {
                return this.testTimeField;
            }
            set {
                this.testTimeField = value;
            }
        }
    }
}
