namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TympanometryData {
        private EarSide earSideField;
        private ProbeToneFrequency probeToneFrequencyField;
        private TestType testTypeField;
        private double volumeField;
        private double volumeGradientField;
        private double pressureGradientField;
        private TestDirection testDirectionField;
        private int startPressureField;
        private TympanometryDataTympanogramTypeY tympanogramTypeYField;
        private TympanometryDataTympanogramTypeBG tympanogramTypeBGField;
        private TympanometryPeak[] peaksField;
        private string pointsField;
        private string guidField;
        private System.DateTime testTimeField;
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }
        public TestType TestType {
            get {
                return this.testTypeField;
            }
            set {
                this.testTypeField = value;
            }
        }
        public double Volume {
            get {
                return this.volumeField;
            }
            set {
                this.volumeField = value;
            }
        }
        public double VolumeGradient {
            get {
                return this.volumeGradientField;
            }
            set {
                this.volumeGradientField = value;
            }
        }
        public double PressureGradient {
            get {
                return this.pressureGradientField;
            }
            set {
                this.pressureGradientField = value;
            }
        }
        public TestDirection TestDirection {
            get {
                return this.testDirectionField;
            }
            set {
                this.testDirectionField = value;
            }
        }
        public int StartPressure {
            get {
                return this.startPressureField;
            }
            set {
                this.startPressureField = value;
            }
        }
        public TympanometryDataTympanogramTypeY TympanogramTypeY {
            get {
                return this.tympanogramTypeYField;
            }
            set {
                this.tympanogramTypeYField = value;
            }
        }
        public TympanometryDataTympanogramTypeBG TympanogramTypeBG {
            get {
                return this.tympanogramTypeBGField;
            }
            set {
                this.tympanogramTypeBGField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("Peak", IsNullable=false)]
        public TympanometryPeak[] Peaks {
            get {
                return this.peaksField;
            }
            set {
                this.peaksField = value;
            }
        }
        public string Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexData {
        private EarSide earSideField;
        private ProbeToneFrequency probeToneFrequencyField;
        private Stimulus stimulusField;
        private StimulusEar stimulusEarField;
        private StimulusType stimulusTypeField;
        private double intensityLevelField;
        private double pressureField;
        private int onTimeField;
        private int offTimeField;
        private string peakField;
        private string reflexResultField;
        private string pointsField;
        private string guidField;
        private System.DateTime testTimeField;
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }
        public Stimulus Stimulus {
            get {
                return this.stimulusField;
            }
            set {
                this.stimulusField = value;
            }
        }
        public StimulusEar StimulusEar {
            get {
                return this.stimulusEarField;
            }
            set {
                this.stimulusEarField = value;
            }
        }
        public StimulusType StimulusType {
            get {
                return this.stimulusTypeField;
            }
            set {
                this.stimulusTypeField = value;
            }
        }
        public double IntensityLevel {
            get {
                return this.intensityLevelField;
            }
            set {
                this.intensityLevelField = value;
            }
        }
        public double Pressure {
            get {
                return this.pressureField;
            }
            set {
                this.pressureField = value;
            }
        }
        public int OnTime {
            get {
                return this.onTimeField;
            }
            set {
                this.onTimeField = value;
            }
        }
        public int OffTime {
            get {
                return this.offTimeField;
            }
            set {
                this.offTimeField = value;
            }
        }
        public string Peak {
            get {
                return this.peakField;
            }
            set {
                this.peakField = value;
            }
        }
        public string ReflexResult {
            get {
                return this.reflexResultField;
            }
            set {
                this.reflexResultField = value;
            }
        }
        public string Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexDecayData {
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
        private string reflexResultField;
        private string decayField;
        private string guidField;
        private System.DateTime testTimeField;
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }
        public Stimulus Stimulus {
            get {
                return this.stimulusField;
            }
            set {
                this.stimulusField = value;
            }
        }
        public StimulusEar StimulusEar {
            get {
                return this.stimulusEarField;
            }
            set {
                this.stimulusEarField = value;
            }
        }
        public double IntensityLevel {
            get {
                return this.intensityLevelField;
            }
            set {
                this.intensityLevelField = value;
            }
        }
        public double Pressure {
            get {
                return this.pressureField;
            }
            set {
                this.pressureField = value;
            }
        }
        public int OnTime {
            get {
                return this.onTimeField;
            }
            set {
                this.onTimeField = value;
            }
        }
        public int OffTime {
            get {
                return this.offTimeField;
            }
            set {
                this.offTimeField = value;
            }
        }
        public string Peak {
            get {
                return this.peakField;
            }
            set {
                this.peakField = value;
            }
        }
        public string Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
        public string ReflexResult {
            get {
                return this.reflexResultField;
            }
            set {
                this.reflexResultField = value;
            }
        }
        public string Decay {
            get {
                return this.decayField;
            }
            set {
                this.decayField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MeasuredPoint {
        private Label labelField;
        private string timeField;
        private TimeFromStimulus timeFromStimulusField;
        private string eventDescriptionField;
        private string eventArgField;
        private string valueField;
        public Label Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        public string Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
        public TimeFromStimulus TimeFromStimulus {
            get {
                return this.timeFromStimulusField;
            }
            set {
                this.timeFromStimulusField = value;
            }
        }
        public string EventDescription {
            get {
                return this.eventDescriptionField;
            }
            set {
                this.eventDescriptionField = value;
            }
        }
        public string EventArg {
            get {
                return this.eventArgField;
            }
            set {
                this.eventArgField = value;
            }
        }
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class CalculatedValue {
        private Label labelField;
        private string timeField;
        private string firstField;
        private string secondField;
        public Label Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        public string Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
        public string First {
            get {
                return this.firstField;
            }
            set {
                this.firstField = value;
            }
        }
        public string Second {
            get {
                return this.secondField;
            }
            set {
                this.secondField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class Measurement {
        private MeasuredPoint[] measuredPointsField;
        private CalculatedValue[] calculatedValuesField;
        private MeasurementName nameField;
        private bool selectedField;
        [System.Xml.Serialization.XmlArrayItemAttribute("MeasuredPoint", IsNullable=false)]
        public MeasuredPoint[] MeasuredPoints {
            get {
                return this.measuredPointsField;
            }
            set {
                this.measuredPointsField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("CalculatedValue", IsNullable=false)]
        public CalculatedValue[] CalculatedValues {
            get {
                return this.calculatedValuesField;
            }
            set {
                this.calculatedValuesField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MeasurementName Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected {
            get {
                return this.selectedField;
            }
            set {
                this.selectedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexLatencyData {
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
        private int averageNumberField;
        private int prestimulusTimeField;
        private Measurement[] measurementsField;
        private string guidField;
        private System.DateTime testTimeField;
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }
        public Stimulus Stimulus {
            get {
                return this.stimulusField;
            }
            set {
                this.stimulusField = value;
            }
        }
        public StimulusEar StimulusEar {
            get {
                return this.stimulusEarField;
            }
            set {
                this.stimulusEarField = value;
            }
        }
        public double IntensityLevel {
            get {
                return this.intensityLevelField;
            }
            set {
                this.intensityLevelField = value;
            }
        }
        public double Pressure {
            get {
                return this.pressureField;
            }
            set {
                this.pressureField = value;
            }
        }
        public int OnTime {
            get {
                return this.onTimeField;
            }
            set {
                this.onTimeField = value;
            }
        }
        public int OffTime {
            get {
                return this.offTimeField;
            }
            set {
                this.offTimeField = value;
            }
        }
        public string Peak {
            get {
                return this.peakField;
            }
            set {
                this.peakField = value;
            }
        }
        public string Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
        public int AverageNumber {
            get {
                return this.averageNumberField;
            }
            set {
                this.averageNumberField = value;
            }
        }
        public int PrestimulusTime {
            get {
                return this.prestimulusTimeField;
            }
            set {
                this.prestimulusTimeField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("Measurement", IsNullable=false)]
        public Measurement[] Measurements {
            get {
                return this.measurementsField;
            }
            set {
                this.measurementsField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class EtfIntactData {
        private EarSide earSideField;
        private ProbeToneFrequency probeToneFrequencyField;
        private TestErrorCode testErrorCodeField;
        private TestType testTypeField;
        private double volumeField;
        private double volumeGradientField;
        private double pressureGradientField;
        private double pressureField;
        private bool pressureFieldSpecified;
        private TestDirection testDirectionField;
        private int startPressureField;
        private TympanometryPeak[] peaksField;
        private string pointsField;
        private Shift[] shiftsField;
        private string guidField;
        private System.DateTime testTimeField;
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }
        public TestErrorCode TestErrorCode {
            get {
                return this.testErrorCodeField;
            }
            set {
                this.testErrorCodeField = value;
            }
        }
        public TestType TestType {
            get {
                return this.testTypeField;
            }
            set {
                this.testTypeField = value;
            }
        }
        public double Volume {
            get {
                return this.volumeField;
            }
            set {
                this.volumeField = value;
            }
        }
        public double VolumeGradient {
            get {
                return this.volumeGradientField;
            }
            set {
                this.volumeGradientField = value;
            }
        }
        public double PressureGradient {
            get {
                return this.pressureGradientField;
            }
            set {
                this.pressureGradientField = value;
            }
        }
        public double Pressure {
            get {
                return this.pressureField;
            }
            set {
                this.pressureField = value;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PressureSpecified {
            get {
                return this.pressureFieldSpecified;
            }
            set {
                this.pressureFieldSpecified = value;
            }
        }
        public TestDirection TestDirection {
            get {
                return this.testDirectionField;
            }
            set {
                this.testDirectionField = value;
            }
        }
        public int StartPressure {
            get {
                return this.startPressureField;
            }
            set {
                this.startPressureField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("Peak", IsNullable=false)]
        public TympanometryPeak[] Peaks {
            get {
                return this.peaksField;
            }
            set {
                this.peaksField = value;
            }
        }
        public string Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Shift[] Shifts {
            get {
                return this.shiftsField;
            }
            set {
                this.shiftsField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class Module {
        private string moduleVersionField;
        private ModuleModuleName moduleNameField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ModuleVersion {
            get {
                return this.moduleVersionField;
            }
            set {
                this.moduleVersionField = value;
            }
        }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TestDataSettings {
        private ScreenerDataSettings screenerDataSettingsField;
        private TympanometryDataSettings tympanometryDataSettingsField;
        private ReflexDataSettings reflexDataSettingsField;
        private ReflexDecayDataSettings reflexDecayDataSettingsField;
        private ReflexLatencyDataSettings reflexLatencyDataSettingsField;
        public ScreenerDataSettings ScreenerDataSettings {
            get {
                return this.screenerDataSettingsField;
            }
            set {
                this.screenerDataSettingsField = value;
            }
        }
        public TympanometryDataSettings TympanometryDataSettings {
            get {
                return this.tympanometryDataSettingsField;
            }
            set {
                this.tympanometryDataSettingsField = value;
            }
        }
        public ReflexDataSettings ReflexDataSettings {
            get {
                return this.reflexDataSettingsField;
            }
            set {
                this.reflexDataSettingsField = value;
            }
        }
        public ReflexDecayDataSettings ReflexDecayDataSettings {
            get {
                return this.reflexDecayDataSettingsField;
            }
            set {
                this.reflexDecayDataSettingsField = value;
            }
        }
        public ReflexLatencyDataSettings ReflexLatencyDataSettings {
            get {
                return this.reflexLatencyDataSettingsField;
            }
            set {
                this.reflexLatencyDataSettingsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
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
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings {
            get {
                return this.timeScalingsField;
            }
            set {
                this.timeScalingsField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings {
            get {
                return this.admittanceScalingsField;
            }
            set {
                this.admittanceScalingsField = value;
            }
        }
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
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
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings {
            get {
                return this.timeScalingsField;
            }
            set {
                this.timeScalingsField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings {
            get {
                return this.admittanceScalingsField;
            }
            set {
                this.admittanceScalingsField = value;
            }
        }
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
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
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings {
            get {
                return this.timeScalingsField;
            }
            set {
                this.timeScalingsField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings {
            get {
                return this.admittanceScalingsField;
            }
            set {
                this.admittanceScalingsField = value;
            }
        }
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }
    }
}
