namespace EvnoVik {
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SisiDataSisiTest {
        
        private EarSide earSideField;
        
        private int frequencyField;
        
        private int sisiStepField;
        
        private int intensityField;
        
        private int intensitySplField;
        
        private bool intensitySplFieldSpecified;
        
        private int numberOfResponsesField;
        
        private int numberPresentedField;
        
        private int resultField;
        
        private string transducerGuidField;
        
        private int maskingLevelField;
        
        private bool maskingLevelFieldSpecified;
        
        private int maskingLevelSplField;
        
        private bool maskingLevelSplFieldSpecified;
        
        private string maskingTransducerGuidField;
        
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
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
        
        public int SisiStep {
            get {
                return this.sisiStepField;
            }
            set {
                this.sisiStepField = value;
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
        
        public int NumberOfResponses {
            get {
                return this.numberOfResponsesField;
            }
            set {
                this.numberOfResponsesField = value;
            }
        }
        
        public int NumberPresented {
            get {
                return this.numberPresentedField;
            }
            set {
                this.numberPresentedField = value;
            }
        }
        
        public int Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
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
        
        public int MaskingLevel {
            get {
                return this.maskingLevelField;
            }
            set {
                this.maskingLevelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaskingLevelSpecified {
            get {
                return this.maskingLevelFieldSpecified;
            }
            set {
                this.maskingLevelFieldSpecified = value;
            }
        }
        
        public int MaskingLevelSpl {
            get {
                return this.maskingLevelSplField;
            }
            set {
                this.maskingLevelSplField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaskingLevelSplSpecified {
            get {
                return this.maskingLevelSplFieldSpecified;
            }
            set {
                this.maskingLevelSplFieldSpecified = value;
            }
        }
        
        public string MaskingTransducerGuid {
            get {
                return this.maskingTransducerGuidField;
            }
            set {
                this.maskingTransducerGuidField = value;
            }
        }
    }
}
