namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SpeechPointsRecord {
        
        private string speechMeasConditionGUIDField;
        
        private int stimulusLevelField;
        
        private int stimulusLevelSplField;
        
        private bool stimulusLevelSplFieldSpecified;
        
        private int scorePercentField;
        
        private PointStatus speechPointStatusField;
        
        private int numberOfWordsField;
        
        private bool numberOfWordsFieldSpecified;
        
        private EarSide maskingEarSideField;
        
        private bool maskingEarSideFieldSpecified;
        
        private int maskingLevelField;
        
        private bool maskingLevelFieldSpecified;
        
        private int maskingLevelSplField;
        
        private bool maskingLevelSplFieldSpecified;
        
        private string transducerGuidField;
        
        private string maskingTransducerGuidField;
        
        private System.Collections.Generic.List<SpeechPointsRecordTrack> trackField = new System.Collections.Generic.List<SpeechPointsRecordTrack>();
        
        private System.DateTime createDateField;
        
        public string SpeechMeasConditionGUID {
            get {
                return this.speechMeasConditionGUIDField;
            }
            set {
                this.speechMeasConditionGUIDField = value;
            }
        }
        
        public int StimulusLevel {
            get {
                return this.stimulusLevelField;
            }
            set {
                this.stimulusLevelField = value;
            }
        }
        
        public int StimulusLevelSpl {
            get {
                return this.stimulusLevelSplField;
            }
            set {
                this.stimulusLevelSplField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StimulusLevelSplSpecified {
            get {
                return this.stimulusLevelSplFieldSpecified;
            }
            set {
                this.stimulusLevelSplFieldSpecified = value;
            }
        }
        
        public int ScorePercent {
            get {
                return this.scorePercentField;
            }
            set {
                this.scorePercentField = value;
            }
        }
        
        public PointStatus SpeechPointStatus {
            get {
                return this.speechPointStatusField;
            }
            set {
                this.speechPointStatusField = value;
            }
        }
        
        public int NumberOfWords {
            get {
                return this.numberOfWordsField;
            }
            set {
                this.numberOfWordsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumberOfWordsSpecified {
            get {
                return this.numberOfWordsFieldSpecified;
            }
            set {
                this.numberOfWordsFieldSpecified = value;
            }
        }
        
        public EarSide MaskingEarSide {
            get {
                return this.maskingEarSideField;
            }
            set {
                this.maskingEarSideField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaskingEarSideSpecified {
            get {
                return this.maskingEarSideFieldSpecified;
            }
            set {
                this.maskingEarSideFieldSpecified = value;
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
        
        public string TransducerGuid {
            get {
                return this.transducerGuidField;
            }
            set {
                this.transducerGuidField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute("Track")]
        public System.Collections.Generic.List<SpeechPointsRecordTrack> Track {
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
