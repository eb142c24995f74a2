namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class AutomatedAudiometry {
        private ToneThresholdAudiogram[] toneThresholdAudiogramField;

        private UncomfortableLevel[] uncomfortableLevelField;

        private MostComfortableLevel[] mostComfortableLevelField;

        private SpeechDiscriminationAudiogram[] speechDiscriminationAudiogramField;

        private SpeechReceptionThresholdAudiogram[] speechReceptionThresholdAudiogramField;

        private string commentsField;

        private AMTASResults aMTASResultsField;

        private CustomData[] customDataField;

        private string applicationIDField;

        [System.Xml.Serialization.XmlElementAttribute("ToneThresholdAudiogram")]
        public ToneThresholdAudiogram[] ToneThresholdAudiogram {
            get {
                return this.toneThresholdAudiogramField;
            }
            set {
                this.toneThresholdAudiogramField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("UncomfortableLevel")]
        public UncomfortableLevel[] UncomfortableLevel {
            get {
                return this.uncomfortableLevelField;
            }
            set {
                this.uncomfortableLevelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("MostComfortableLevel")]
        public MostComfortableLevel[] MostComfortableLevel {
            get {
                return this.mostComfortableLevelField;
            }
            set {
                this.mostComfortableLevelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SpeechDiscriminationAudiogram")]
        public SpeechDiscriminationAudiogram[] SpeechDiscriminationAudiogram {
            get {
                return this.speechDiscriminationAudiogramField;
            }
            set {
                this.speechDiscriminationAudiogramField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SpeechReceptionThresholdAudiogram")]
        public SpeechReceptionThresholdAudiogram[] SpeechReceptionThresholdAudiogram {
            get {
                return this.speechReceptionThresholdAudiogramField;
            }
            set {
                this.speechReceptionThresholdAudiogramField = value;
            }
        }

        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }

        public AMTASResults AMTASResults {
            get {
                return this.aMTASResultsField;
            }
            set {
                this.aMTASResultsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CustomData")]
        public CustomData[] CustomData {
            get {
                return this.customDataField;
            }
            set {
                this.customDataField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ApplicationID {
            get {
                return this.applicationIDField;
            }
            set {
                this.applicationIDField = value;
            }
        }
    }
}
