namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ACTData {
        
        private EarSide channel1EarSideField;
        
        private EarSide channel2EarSideField;
        
        private SignalOutputTypeDevice channel1SignalOutputField;
        
        private SignalOutputTypeDevice channel2SignalOutputField;
        
        private string channel1TransducerGuidField;
        
        private string channel2TransducerGuidField;
        
        private string rightAudiogramDataField;
        
        private string leftAudiogramDataField;
        
        private int leftIntensityField;
        
        private int rightIntensityField;

        private double aCTThresholdField;
        
        private string pointsField;
        
        private System.DateTime createDateField;
        
        private bool createDateFieldSpecified;
        
        public EarSide Channel1EarSide {
            get {
                return this.channel1EarSideField;
            }
            set {
                this.channel1EarSideField = value;
            }
        }
        
        public EarSide Channel2EarSide {
            get {
                return this.channel2EarSideField;
            }
            set {
                this.channel2EarSideField = value;
            }
        }
        
        public SignalOutputTypeDevice Channel1SignalOutput {
            get {
                return this.channel1SignalOutputField;
            }
            set {
                this.channel1SignalOutputField = value;
            }
        }
        
        public SignalOutputTypeDevice Channel2SignalOutput {
            get {
                return this.channel2SignalOutputField;
            }
            set {
                this.channel2SignalOutputField = value;
            }
        }
        
        public string Channel1TransducerGuid {
            get {
                return this.channel1TransducerGuidField;
            }
            set {
                this.channel1TransducerGuidField = value;
            }
        }
        
        public string Channel2TransducerGuid {
            get {
                return this.channel2TransducerGuidField;
            }
            set {
                this.channel2TransducerGuidField = value;
            }
        }
        
        public string RightAudiogramData {
            get {
                return this.rightAudiogramDataField;
            }
            set {
                this.rightAudiogramDataField = value;
            }
        }
        
        public string LeftAudiogramData {
            get {
                return this.leftAudiogramDataField;
            }
            set {
                this.leftAudiogramDataField = value;
            }
        }
        
        public int LeftIntensity {
            get {
                return this.leftIntensityField;
            }
            set {
                this.leftIntensityField = value;
            }
        }
        
        public int RightIntensity {
            get {
                return this.rightIntensityField;
            }
            set {
                this.rightIntensityField = value;
            }
        }
        
        public double ACTThreshold {
            get {
                return this.aCTThresholdField;
            }
            set {
                this.aCTThresholdField = value;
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
        public System.DateTime CreateDate {
            get {
                return this.createDateField;
            }
            set {
                this.createDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreateDateSpecified {
            get {
                return this.createDateFieldSpecified;
            }
            set {
                this.createDateFieldSpecified = value;
            }
        }
    }
}
