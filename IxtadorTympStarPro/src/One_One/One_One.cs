namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
        
        private bool selectedFieldSpecified;
        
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
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified {
            get {
                return this.selectedFieldSpecified;
            }
            set {
                this.selectedFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
        
        #pragma warning disable CA1819 // Properties should not return arrays
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Shift[] Shifts {
            get {
                return this.shiftsField;
            }
            set {
                this.shiftsField = value;
            }
        }
        #pragma warning restore CA1819 // Properties should not return arrays
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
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
        
        public TestDataContralateralEarSide TestDataContralateralEarSide {
            get {
                return this.testDataContralateralEarSideField;
            }
            set {
                this.testDataContralateralEarSideField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TestDataContralateralEarSideSpecified {
            get {
                return this.testDataContralateralEarSideFieldSpecified;
            }
            set {
                this.testDataContralateralEarSideFieldSpecified = value;
            }
        }
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
        
        private string measurementProtocolField;
        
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
        
        public string MeasurementProtocol {
            get {
                return this.measurementProtocolField;
            }
            set {
                this.measurementProtocolField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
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
        
        [System.Xml.Serialization.XmlArrayItemAttribute("TympanometryDataGroup", IsNullable=false)]
        public TympanometryDataGroup[] TympanometryDataSet {
            get {
                return this.tympanometryDataSetField;
            }
            set {
                this.tympanometryDataSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDataGroup", IsNullable=false)]
        public ReflexDataGroup[] ReflexDataSet {
            get {
                return this.reflexDataSetField;
            }
            set {
                this.reflexDataSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDecayDataGroup", IsNullable=false)]
        public ReflexDecayDataGroup[] ReflexDecayDataSet {
            get {
                return this.reflexDecayDataSetField;
            }
            set {
                this.reflexDecayDataSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexLatencyDataGroup", IsNullable=false)]
        public ReflexLatencyDataGroup[] ReflexLatencyDataSet {
            get {
                return this.reflexLatencyDataSetField;
            }
            set {
                this.reflexLatencyDataSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("EtfPerforatedData", IsNullable=false)]
        public EtfPerforatedData[] EtfPerforatedDataSet {
            get {
                return this.etfPerforatedDataSetField;
            }
            set {
                this.etfPerforatedDataSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("EtfIntactDataGroup", IsNullable=false)]
        public EtfIntactDataGroup[] EtfIntactDataSet {
            get {
                return this.etfIntactDataSetField;
            }
            set {
                this.etfIntactDataSetField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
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
        
        private DataScaling dataScalingField;
        
        private TympanometryData[] itemsField;
        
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
        
        [System.Xml.Serialization.XmlArrayItemAttribute("TympanometryData", IsNullable=false)]
        public TympanometryData[] Items {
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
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
        
        public ReflexType ReflexType {
            get {
                return this.reflexTypeField;
            }
            set {
                this.reflexTypeField = value;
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
        
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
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
        
        public string Threshold {
            get {
                return this.thresholdField;
            }
            set {
                this.thresholdField = value;
            }
        }
        
        public bool ThresholdSeek {
            get {
                return this.thresholdSeekField;
            }
            set {
                this.thresholdSeekField = value;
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
        
        public ReflexTiming ReflexTiming {
            get {
                return this.reflexTimingField;
            }
            set {
                this.reflexTimingField = value;
            }
        }
        
        public double StartIntensity {
            get {
                return this.startIntensityField;
            }
            set {
                this.startIntensityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartIntensitySpecified {
            get {
                return this.startIntensityFieldSpecified;
            }
            set {
                this.startIntensityFieldSpecified = value;
            }
        }
        
        public double StopIntensity {
            get {
                return this.stopIntensityField;
            }
            set {
                this.stopIntensityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StopIntensitySpecified {
            get {
                return this.stopIntensityFieldSpecified;
            }
            set {
                this.stopIntensityFieldSpecified = value;
            }
        }
        
        public double ThresholdLevel {
            get {
                return this.thresholdLevelField;
            }
            set {
                this.thresholdLevelField = value;
            }
        }
        
        public string TestId {
            get {
                return this.testIdField;
            }
            set {
                this.testIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexData", IsNullable=false)]
        public ReflexData[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Inversion", IsNullable=false)]
        public Inversion[] Inversions {
            get {
                return this.inversionsField;
            }
            set {
                this.inversionsField = value;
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
}
