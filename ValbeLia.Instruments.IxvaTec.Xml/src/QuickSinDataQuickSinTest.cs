namespace EvnoVik {
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class QuickSinDataQuickSinTest {
        
        private EarSide earSideField;
        
        private HearingConditionDevice hearingConditionField;
        
        private int groupIDField;
        
        private double sNRLossField;
        
        private double sNR50Field;
        
        private QuicksinSentenceType sentenceTypeField;
        
        private int intensityField;
        
        private int intensitySplField;
        
        private bool intensitySplFieldSpecified;
        
        private string transducerGuidField;
        
        private SinTrackData trackField;
        
        private System.DateTime createDateField;
        
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }
        
        public HearingConditionDevice HearingCondition {
            get {
                return this.hearingConditionField;
            }
            set {
                this.hearingConditionField = value;
            }
        }
        
        public int GroupID {
            get {
                return this.groupIDField;
            }
            set {
                this.groupIDField = value;
            }
        }
        
        public double SNRLoss {
            get {
                return this.sNRLossField;
            }
            set {
                this.sNRLossField = value;
            }
        }
        
        public double SNR50 {
            get {
                return this.sNR50Field;
            }
            set {
                this.sNR50Field = value;
            }
        }
        
        public QuicksinSentenceType SentenceType {
            get {
                return this.sentenceTypeField;
            }
            set {
                this.sentenceTypeField = value;
            }
        }
        
        public int Intensity {
            get {
                return this.intensityField;
            }
            set {
                this.intensityField = value;
            }
        }
        
        public int IntensitySpl {
            get {
                return this.intensitySplField;
            }
            set {
                this.intensitySplField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IntensitySplSpecified {
            get {
                return this.intensitySplFieldSpecified;
            }
            set {
                this.intensitySplFieldSpecified = value;
            }
        }
        
        public string TransducerGuid {
            get {
                return this.transducerGuidField;
            }
            set {
                this.transducerGuidField = value;
            }
        }
        
        public SinTrackData Track {
            get {
                return this.trackField;
            }
            set {
                this.trackField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime CreateDate {
            get {
                return this.createDateField;
            }
            set {
                this.createDateField = value;
            }
        }
    }
}
