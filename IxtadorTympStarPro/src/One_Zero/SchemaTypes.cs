// Schema classes that the converters and the generated classes of this version use and no
// generated file declares, written in the shape of the generated siblings: element and attribute
// names as the converters read them.
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public partial class Position {
        private PositionPositions positionsField;
        private double precisionField;
        private double intervalsField;
        public PositionPositions Positions {
            get {
                return this.positionsField;
            }
            set {
                this.positionsField = value;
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
        public double Intervals {
            get {
                return this.intervalsField;
            }
            set {
                this.intervalsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class PositionPositions {
        private string valuesField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Values {
            get {
                return this.valuesField;
            }
            set {
                this.valuesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class DataScaling {
        private AxisScaling xAxisScalingField;
        private AxisScaling yAxisScalingField;
        public AxisScaling XAxisScaling {
            get {
                return this.xAxisScalingField;
            }
            set {
                this.xAxisScalingField = value;
            }
        }
        public AxisScaling YAxisScaling {
            get {
                return this.yAxisScalingField;
            }
            set {
                this.yAxisScalingField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public partial class Shift {
        private Admittance admittanceField;
        private double dapaField;
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Admittance Admittance {
            get {
                return this.admittanceField;
            }
            set {
                this.admittanceField = value;
            }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Dapa {
            get {
                return this.dapaField;
            }
            set {
                this.dapaField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TympanometryDataSettings {
        private Gradient gradientField;
        public Gradient Gradient {
            get {
                return this.gradientField;
            }
            set {
                this.gradientField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ScreenerDataSettings {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class TestDataSet {
        private TympanometryDataGroup[] tympanometryDataSetField;
        private ReflexDataGroup[] reflexDataSetField;
        private ReflexDecayDataGroup[] reflexDecayDataSetField;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
        private ProbeToneFrequency probeToneFrequencyField;
        private string thresholdField;
        private bool thresholdSeekField;
        private ReflexResult reflexResultField;
        private bool autoSequenceField;
        private ReflexTiming reflexTimingField;
        private double startIntensityField;
        private bool startIntensitySpecifiedField;
        private double stopIntensityField;
        private bool stopIntensitySpecifiedField;
        private double thresholdLevelField;
        private string testIdField;
        private ReflexData[] itemsField;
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
                return this.startIntensitySpecifiedField;
            }
            set {
                this.startIntensitySpecifiedField = value;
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
                return this.stopIntensitySpecifiedField;
            }
            set {
                this.stopIntensitySpecifiedField = value;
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
    public partial class ReflexDecayDataGroup {
        private EarSide earSideField;
        private ProbeToneFrequency probeToneFrequencyField;
        private TestErrorCode testErrorCodeField;
        private ReflexResult reflexResultField;
        private bool autoSequenceField;
        private ReflexDecayData[] itemsField;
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
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDecayData", IsNullable=false)]
        public ReflexDecayData[] Items {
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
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
}
