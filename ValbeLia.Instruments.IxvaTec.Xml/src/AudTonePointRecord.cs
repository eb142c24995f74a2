namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AudTonePointRecord {
        private string audMeasConditionGUIDField;

        private int creationIndexField;

        private int stimulusFrequencyField;

        private int stimulusLevelField;

        private int stimulusLevelSplField;

        private bool stimulusLevelSplFieldSpecified;

        private PointStatus tonePointStatusField;

        private EarSide maskingEarSideField;

        private bool maskingEarSideFieldSpecified;

        private int maskingFrequencyField;

        private bool maskingFrequencyFieldSpecified;

        private int maskingLevelField;

        private bool maskingLevelFieldSpecified;

        private int maskingLevelSplField;

        private bool maskingLevelSplFieldSpecified;

        private string transducerGuidField;

        private string maskingTransducerGuidField;

        private bool vibroTactileField;

        private bool vibroTactileFieldSpecified;

        private System.DateTime createDateField;

        public string AudMeasConditionGUID {
            get {
                return this.audMeasConditionGUIDField;
            }
            set {
                this.audMeasConditionGUIDField = value;
            }
        }

        public int CreationIndex {
            get {
                return this.creationIndexField;
            }
            set {
                this.creationIndexField = value;
            }
        }

        public int StimulusFrequency {
            get {
                return this.stimulusFrequencyField;
            }
            set {
                this.stimulusFrequencyField = value;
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

        public PointStatus TonePointStatus {
            get {
                return this.tonePointStatusField;
            }
            set {
                this.tonePointStatusField = value;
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

        public int MaskingFrequency {
            get {
                return this.maskingFrequencyField;
            }
            set {
                this.maskingFrequencyField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaskingFrequencySpecified {
            get {
                return this.maskingFrequencyFieldSpecified;
            }
            set {
                this.maskingFrequencyFieldSpecified = value;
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

        public bool VibroTactile {
            get {
                return this.vibroTactileField;
            }
            set {
                this.vibroTactileField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VibroTactileSpecified {
            get {
                return this.vibroTactileFieldSpecified;
            }
            set {
                this.vibroTactileFieldSpecified = value;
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
