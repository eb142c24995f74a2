using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexLatencyDataGroup {
        
        private EarSide earSideField;

        private ProbeToneFrequency probeToneFrequencyField;

        private TestErrorCode testErrorCodeField;

        private Inversion[] inversionsField;

        private ReflexType reflexTypeField;

        private Stimulus stimulusField;

        private StimulusEar stimulusEarField;

        private StimulusType stimulusTypeField;

        private int clickRateField;

        private string testIdField;

        private ReflexLatencyData[] itemsField;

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
        public string TestId {
            get {
                return this.testIdField;
            }
            set {
                this.testIdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexLatencyData", IsNullable=false)]
        public ReflexLatencyData[] Items {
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
        public int MaxPressure {
            get {
                return this.maxPressureField;
            }
            set {
                this.maxPressureField = value;
            }
        }

        /// <remarks/>
        public int Duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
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
        public string Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }

        /// <remarks/>
        public string OpenPoints {
            get {
                return this.openPointsField;
            }
            set {
                this.openPointsField = value;
            }
        }

        /// <remarks/>
        public string ClosedPoints {
            get {
                return this.closedPointsField;
            }
            set {
                this.closedPointsField = value;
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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

        private BaselineConfiguration baselineConfigurationField;

        private DataScaling dataScalingField;

        private EtfIntactData[] itemsField;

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
        [System.Xml.Serialization.XmlArrayItemAttribute("EtfIntactData", IsNullable=false)]
        public EtfIntactData[] Items {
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class EtfPatulousDataGroup {
        
        private EarSide earSideField;

        private ProbeToneFrequency probeToneFrequencyField;

        private TestErrorCode testErrorCodeField;

        private Inversion[] inversionsField;

        private int clickRateField;

        private ReflexResult reflexResultField;

        private bool autoSequenceField;

        private EtfPatulousData[] itemsField;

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
        [System.Xml.Serialization.XmlArrayItemAttribute("EtfPatulousData", IsNullable=false)]
        public EtfPatulousData[] Items {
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
        public bool IsComplete {
            get {
                return this.isCompleteField;
            }
            set {
                this.isCompleteField = value;
            }
        }

        /// <remarks/>
        public int StartPressure {
            get {
                return this.startPressureField;
            }
            set {
                this.startPressureField = value;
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
        public int SweepRate {
            get {
                return this.sweepRateField;
            }
            set {
                this.sweepRateField = value;
            }
        }

        /// <remarks/>
        public ClientAge ClientAge {
            get {
                return this.clientAgeField;
            }
            set {
                this.clientAgeField = value;
            }
        }

        /// <remarks/>
        public string Frequencies {
            get {
                return this.frequenciesField;
            }
            set {
                this.frequenciesField = value;
            }
        }

        /// <remarks/>
        public MultiHzLiveTympData MultiHzLiveTympData {
            get {
                return this.multiHzLiveTympDataField;
            }
            set {
                this.multiHzLiveTympDataField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("MultiHzRawTympData", IsNullable=false)]
        public MultiHzRawTympData[] MultiHzRawTympDatas {
            get {
                return this.multiHzRawTympDatasField;
            }
            set {
                this.multiHzRawTympDatasField = value;
            }
        }

        /// <remarks/>
        public MultiHzStandardTympData MultiHzStandardTympData {
            get {
                return this.multiHzStandardTympDataField;
            }
            set {
                this.multiHzStandardTympDataField = value;
            }
        }

        /// <remarks/>
        public MultiHzDeltaData MultiHzDeltaData {
            get {
                return this.multiHzDeltaDataField;
            }
            set {
                this.multiHzDeltaDataField = value;
            }
        }

        /// <remarks/>
        public MultiHzResonanceTympData MultiHzResonanceTympData {
            get {
                return this.multiHzResonanceTympDataField;
            }
            set {
                this.multiHzResonanceTympDataField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("MultiHzSavedTympData", IsNullable=false)]
        public MultiHzSavedTympData[] MultiHzSavedTympDatas {
            get {
                return this.multiHzSavedTympDatasField;
            }
            set {
                this.multiHzSavedTympDatasField = value;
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzTympanometryData {
        
        private EarSide earSideField;

        private string probeToneFrequencyField;

        private TestType testTypeField;

        private double volumeField;

        private double volumeGradientField;

        private double pressureGradientField;

        private TestDirection testDirectionField;

        private int startPressureField;

        private MultiHzTympanometryDataTympanogramTypeY tympanogramTypeYField;

        private MultiHzTympanometryDataTympanogramTypeBG tympanogramTypeBGField;

        private TympanometryPeak[] peaksField;

        private string pointsField;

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
        public string ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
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
        public double Volume {
            get {
                return this.volumeField;
            }
            set {
                this.volumeField = value;
            }
        }

        /// <remarks/>
        public double VolumeGradient {
            get {
                return this.volumeGradientField;
            }
            set {
                this.volumeGradientField = value;
            }
        }

        /// <remarks/>
        public double PressureGradient {
            get {
                return this.pressureGradientField;
            }
            set {
                this.pressureGradientField = value;
            }
        }

        /// <remarks/>
        public TestDirection TestDirection {
            get {
                return this.testDirectionField;
            }
            set {
                this.testDirectionField = value;
            }
        }

        /// <remarks/>
        public int StartPressure {
            get {
                return this.startPressureField;
            }
            set {
                this.startPressureField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public MultiHzTympanometryDataTympanogramTypeY TympanogramTypeY {
            get {
                return this.tympanogramTypeYField;
            }
            set {
                this.tympanogramTypeYField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public MultiHzTympanometryDataTympanogramTypeBG TympanogramTypeBG {
            get {
                return this.tympanogramTypeBGField;
            }
            set {
                this.tympanogramTypeBGField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Peak", IsNullable=false)]
        public TympanometryPeak[] Peaks {
            get {
                return this.peaksField;
            }
            set {
                this.peaksField = value;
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class MultiHzStandardTympData {
        
        private Admittance admittanceField;

        private bool compensatedField;

        private DataScaling dataScalingField;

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
        public bool Compensated {
            get {
                return this.compensatedField;
            }
            set {
                this.compensatedField = value;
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
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
        public bool Compensated {
            get {
                return this.compensatedField;
            }
            set {
                this.compensatedField = value;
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
        public int Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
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
        public bool Compensated {
            get {
                return this.compensatedField;
            }
            set {
                this.compensatedField = value;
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
        public int Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class WbTympDataSet {
        
        private WbTympDataGroup[] wbTympDataGroupField;

        private WbTympDataSetWbNorms wbNormsField;

        private bool displayPeaksField;

        private bool displayPeaksFieldSpecified;

        private Gradient gradientField;

        private bool gradientFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("WbTympDataGroup")]
        public WbTympDataGroup[] WbTympDataGroup {
            get {
                return this.wbTympDataGroupField;
            }
            set {
                this.wbTympDataGroupField = value;
            }
        }

        /// <remarks/>
        public WbTympDataSetWbNorms WbNorms {
            get {
                return this.wbNormsField;
            }
            set {
                this.wbNormsField = value;
            }
        }

        /// <remarks/>
        public bool DisplayPeaks {
            get {
                return this.displayPeaksField;
            }
            set {
                this.displayPeaksField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisplayPeaksSpecified {
            get {
                return this.displayPeaksFieldSpecified;
            }
            set {
                this.displayPeaksFieldSpecified = value;
            }
        }

        /// <remarks/>
        public Gradient Gradient {
            get {
                return this.gradientField;
            }
            set {
                this.gradientField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GradientSpecified {
            get {
                return this.gradientFieldSpecified;
            }
            set {
                this.gradientFieldSpecified = value;
            }
        }
    }
}
