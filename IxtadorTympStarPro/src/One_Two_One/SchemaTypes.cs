// Schema classes that the converters and the generated classes of this version use and no
// generated file declares, written in the shape of the generated siblings: element and attribute
// names as the converters read them.
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public partial class AdmittanceScaling {
        private ProbeToneFrequency probeToneFrequencyField;
        private double scalingField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Scaling {
            get {
                return this.scalingField;
            }
            set {
                this.scalingField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public partial class TimeScaling {
        private ProbeToneFrequency probeToneFrequencyField;
        private double scalingField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Scaling {
            get {
                return this.scalingField;
            }
            set {
                this.scalingField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public partial class AxisScaling {
        private Position labelsField;
        private Position ticksField;
        private double minField;
        private double maxField;
        private double precisionField;
        public Position Labels {
            get {
                return this.labelsField;
            }
            set {
                this.labelsField = value;
            }
        }
        public Position Ticks {
            get {
                return this.ticksField;
            }
            set {
                this.ticksField = value;
            }
        }
        public double Min {
            get {
                return this.minField;
            }
            set {
                this.minField = value;
            }
        }
        public double Max {
            get {
                return this.maxField;
            }
            set {
                this.maxField = value;
            }
        }
        public double Precision {
            get {
                return this.precisionField;
            }
            set {
                this.precisionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public partial class TympanometryPeak {
        private Admittance admittanceField;
        private string valueField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TympanometryDataTympanogramTypeY {
        private string typeField;
        private string subtypeField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string subtype {
            get {
                return this.subtypeField;
            }
            set {
                this.subtypeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TympanometryDataTympanogramTypeBG {
        private string typeField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public partial class Inversion {
        private ProbeToneFrequency probeFrequencyField;
        private bool invertedField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ProbeToneFrequency ProbeFrequency {
            get {
                return this.probeFrequencyField;
            }
            set {
                this.probeFrequencyField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Inverted {
            get {
                return this.invertedField;
            }
            set {
                this.invertedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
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
        private int numberOfAveragesField;
        private int preStimulusTimeField;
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
        public int NumberOfAverages {
            get {
                return this.numberOfAveragesField;
            }
            set {
                this.numberOfAveragesField = value;
            }
        }
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class Measurement {
        private MeasuredPoint[] measuredPointsField;
        private CalculatedValue[] calculatedValuesField;
        private MeasurementType nameField;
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
        public MeasurementType Name {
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MeasuredPoint {
        private Label labelField;
        private string timeField;
        private string totalTimeField;
        private TimeFromStimulus timeFromStimulusField;
        private string eventArgField;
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
        public string TotalTime {
            get {
                return this.totalTimeField;
            }
            set {
                this.totalTimeField = value;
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
        public string EventArg {
            get {
                return this.eventArgField;
            }
            set {
                this.eventArgField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class CalculatedValue {
        private Label labelField;
        private string timeField;
        private Label firstField;
        private Label secondField;
        private string operatorField;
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
        public Label First {
            get {
                return this.firstField;
            }
            set {
                this.firstField = value;
            }
        }
        public Label Second {
            get {
                return this.secondField;
            }
            set {
                this.secondField = value;
            }
        }
        public string Operator {
            get {
                return this.operatorField;
            }
            set {
                this.operatorField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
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
        private bool pressureSpecifiedField;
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
                return this.pressureSpecifiedField;
            }
            set {
                this.pressureSpecifiedField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class EtfIntactDataGroup {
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
        private DataScaling dataScalingField;
        private EtfIntactData[] itemsField;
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
        public bool Marked {
            get {
                return this.markedField;
            }
            set {
                this.markedField = value;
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
        public int SweepRate {
            get {
                return this.sweepRateField;
            }
            set {
                this.sweepRateField = value;
            }
        }
        public PressureRange PressureRange {
            get {
                return this.pressureRangeField;
            }
            set {
                this.pressureRangeField = value;
            }
        }
        public bool AutoSequence {
            get {
                return this.autoSequenceField;
            }
            set {
                this.autoSequenceField = value;
            }
        }
        public string CurrentTympData {
            get {
                return this.currentTympDataField;
            }
            set {
                this.currentTympDataField = value;
            }
        }
        public bool Compensated {
            get {
                return this.compensatedField;
            }
            set {
                this.compensatedField = value;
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
        public DataScaling DataScaling {
            get {
                return this.dataScalingField;
            }
            set {
                this.dataScalingField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("EtfIntactData", IsNullable=false)]
        public EtfIntactData[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class EtfPerforatedData {
        private EarSide earSideField;
        private ProbeToneFrequency probeToneFrequencyField;
        private bool markedField;
        private TestErrorCode testErrorCodeField;
        private TestType testTypeField;
        private int maxPressureField;
        private int durationField;
        private DataScaling dataScalingField;
        private string pointsField;
        private string openPointsField;
        private string closedPointsField;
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
        public bool Marked {
            get {
                return this.markedField;
            }
            set {
                this.markedField = value;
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
        public int MaxPressure {
            get {
                return this.maxPressureField;
            }
            set {
                this.maxPressureField = value;
            }
        }
        public int Duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
            }
        }
        public DataScaling DataScaling {
            get {
                return this.dataScalingField;
            }
            set {
                this.dataScalingField = value;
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
        public string OpenPoints {
            get {
                return this.openPointsField;
            }
            set {
                this.openPointsField = value;
            }
        }
        public string ClosedPoints {
            get {
                return this.closedPointsField;
            }
            set {
                this.closedPointsField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class EtfPatulousDataGroup {
        private EarSide earSideField;
        private ProbeToneFrequency probeToneFrequencyField;
        private TestErrorCode testErrorCodeField;
        private int clickRateField;
        private ReflexResult reflexResultField;
        private bool autoSequenceField;
        private EtfPatulousData[] itemsField;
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
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }
        public ReflexResult ReflexResult {
            get {
                return this.reflexResultField;
            }
            set {
                this.reflexResultField = value;
            }
        }
        public bool AutoSequence {
            get {
                return this.autoSequenceField;
            }
            set {
                this.autoSequenceField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("EtfPatulousData", IsNullable=false)]
        public EtfPatulousData[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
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
        public int PreStimulusTime {
            get {
                return this.preStimulusTimeField;
            }
            set {
                this.preStimulusTimeField = value;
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
        public TestConditionType TestConditionType {
            get {
                return this.testConditionTypeField;
            }
            set {
                this.testConditionTypeField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public partial class TestConditionType {
        private string typeField;
        private string labelField;
        private string abbreviatedlabelField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ScreenerData {
        private EarSide earSideField;
        private ProbeToneFrequency probeToneFrequencyField;
        private bool markedField;
        private TestErrorCode testErrorCodeField;
        private TympanometryDataGroup[] tympanometryDataSetField;
        private ReflexDataGroup[][] reflexDataSetsField;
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
        public bool Marked {
            get {
                return this.markedField;
            }
            set {
                this.markedField = value;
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
        [System.Xml.Serialization.XmlArrayItemAttribute("TympanometryDataGroup", IsNullable=false)]
        public TympanometryDataGroup[] TympanometryDataSet {
            get {
                return this.tympanometryDataSetField;
            }
            set {
                this.tympanometryDataSetField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDataSet", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDataGroup", IsNullable=false, NestingLevel=1)]
        public ReflexDataGroup[][] ReflexDataSets {
            get {
                return this.reflexDataSetsField;
            }
            set {
                this.reflexDataSetsField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzDataGroup {
        private EarSide earSideField;
        private TestErrorCode testErrorCodeField;
        private bool isCompleteField;
        private int startPressureField;
        private PressureRange pressureRangeField;
        private int sweepRateField;
        private ClientAge clientAgeField;
        private string frequenciesField;
        private MultiHzLiveTympData multiHzLiveTympDataField;
        private MultiHzRawTympData[] multiHzRawTympDatasField;
        private MultiHzStandardTympData multiHzStandardTympDataField;
        private MultiHzDeltaData multiHzDeltaDataField;
        private MultiHzResonanceTympData multiHzResonanceTympDataField;
        private MultiHzSavedTympData[] multiHzSavedTympDatasField;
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
        public TestErrorCode TestErrorCode {
            get {
                return this.testErrorCodeField;
            }
            set {
                this.testErrorCodeField = value;
            }
        }
        public bool IsComplete {
            get {
                return this.isCompleteField;
            }
            set {
                this.isCompleteField = value;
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
        public PressureRange PressureRange {
            get {
                return this.pressureRangeField;
            }
            set {
                this.pressureRangeField = value;
            }
        }
        public int SweepRate {
            get {
                return this.sweepRateField;
            }
            set {
                this.sweepRateField = value;
            }
        }
        public ClientAge ClientAge {
            get {
                return this.clientAgeField;
            }
            set {
                this.clientAgeField = value;
            }
        }
        public string Frequencies {
            get {
                return this.frequenciesField;
            }
            set {
                this.frequenciesField = value;
            }
        }
        public MultiHzLiveTympData MultiHzLiveTympData {
            get {
                return this.multiHzLiveTympDataField;
            }
            set {
                this.multiHzLiveTympDataField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("MultiHzRawTympData", IsNullable=false)]
        public MultiHzRawTympData[] MultiHzRawTympDatas {
            get {
                return this.multiHzRawTympDatasField;
            }
            set {
                this.multiHzRawTympDatasField = value;
            }
        }
        public MultiHzStandardTympData MultiHzStandardTympData {
            get {
                return this.multiHzStandardTympDataField;
            }
            set {
                this.multiHzStandardTympDataField = value;
            }
        }
        public MultiHzDeltaData MultiHzDeltaData {
            get {
                return this.multiHzDeltaDataField;
            }
            set {
                this.multiHzDeltaDataField = value;
            }
        }
        public MultiHzResonanceTympData MultiHzResonanceTympData {
            get {
                return this.multiHzResonanceTympDataField;
            }
            set {
                this.multiHzResonanceTympDataField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("MultiHzSavedTympData", IsNullable=false)]
        public MultiHzSavedTympData[] MultiHzSavedTympDatas {
            get {
                return this.multiHzSavedTympDatasField;
            }
            set {
                this.multiHzSavedTympDatasField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzLiveTympData {
        private MultiHzTympanometryData multiHzTympanometryDataField;
        public MultiHzTympanometryData MultiHzTympanometryData {
            get {
                return this.multiHzTympanometryDataField;
            }
            set {
                this.multiHzTympanometryDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzRawTympData {
        private MultiHzTympanometryData multiHzTympanometryDataField;
        public MultiHzTympanometryData MultiHzTympanometryData {
            get {
                return this.multiHzTympanometryDataField;
            }
            set {
                this.multiHzTympanometryDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzTympanometryData {
        private EarSide earSideField;
        private string probeToneFrequencyField;
        private double volumeField;
        private double volumeGradientField;
        private double pressureGradientField;
        private TestDirection testDirectionField;
        private int startPressureField;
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
        public string ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzStandardTympData {
        private Admittance admittanceField;
        private bool compensatedField;
        private DataScaling dataScalingField;
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }
        public bool Compensated {
            get {
                return this.compensatedField;
            }
            set {
                this.compensatedField = value;
            }
        }
        public DataScaling DataScaling {
            get {
                return this.dataScalingField;
            }
            set {
                this.dataScalingField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzDeltaData {
        private Admittance admittanceField;
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzResonanceTympData {
        private Admittance admittanceField;
        private bool compensatedField;
        private DataScaling dataScalingField;
        private int frequencyField;
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }
        public bool Compensated {
            get {
                return this.compensatedField;
            }
            set {
                this.compensatedField = value;
            }
        }
        public DataScaling DataScaling {
            get {
                return this.dataScalingField;
            }
            set {
                this.dataScalingField = value;
            }
        }
        public int Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzSavedTympData {
        private Admittance admittanceField;
        private bool compensatedField;
        private DataScaling dataScalingField;
        private int frequencyField;
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }
        public bool Compensated {
            get {
                return this.compensatedField;
            }
            set {
                this.compensatedField = value;
            }
        }
        public DataScaling DataScaling {
            get {
                return this.dataScalingField;
            }
            set {
                this.dataScalingField = value;
            }
        }
        public int Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
    }
}
