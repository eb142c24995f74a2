namespace EvnoVik {
    using System.Linq;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class AutomatedAudiometry {
        private System.Collections.Generic.List<ToneThresholdAudiogram> toneThresholdAudiogramField = new System.Collections.Generic.List<ToneThresholdAudiogram>();

        private System.Collections.Generic.List<UncomfortableLevel> uncomfortableLevelField = new System.Collections.Generic.List<UncomfortableLevel>();

        private System.Collections.Generic.List<MostComfortableLevel> mostComfortableLevelField = new System.Collections.Generic.List<MostComfortableLevel>();

        private System.Collections.Generic.List<SpeechDiscriminationAudiogram> speechDiscriminationAudiogramField = new System.Collections.Generic.List<SpeechDiscriminationAudiogram>();

        private System.Collections.Generic.List<SpeechReceptionThresholdAudiogram> speechReceptionThresholdAudiogramField = new System.Collections.Generic.List<SpeechReceptionThresholdAudiogram>();

        private string commentsField;

        private AMTASResults aMTASResultsField;

        private System.Collections.Generic.List<CustomData> customDataField = new System.Collections.Generic.List<CustomData>();

        private string applicationIDField;

        [System.Xml.Serialization.XmlElementAttribute("ToneThresholdAudiogram")]
        public System.Collections.Generic.List<ToneThresholdAudiogram> ToneThresholdAudiogram {
            get {
                return this.toneThresholdAudiogramField;
            }
            set {
                this.toneThresholdAudiogramField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("UncomfortableLevel")]
        public System.Collections.Generic.List<UncomfortableLevel> UncomfortableLevel {
            get {
                return this.uncomfortableLevelField;
            }
            set {
                this.uncomfortableLevelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("MostComfortableLevel")]
        public System.Collections.Generic.List<MostComfortableLevel> MostComfortableLevel {
            get {
                return this.mostComfortableLevelField;
            }
            set {
                this.mostComfortableLevelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SpeechDiscriminationAudiogram")]
        public System.Collections.Generic.List<SpeechDiscriminationAudiogram> SpeechDiscriminationAudiogram {
            get {
                return this.speechDiscriminationAudiogramField;
            }
            set {
                this.speechDiscriminationAudiogramField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SpeechReceptionThresholdAudiogram")]
        public System.Collections.Generic.List<SpeechReceptionThresholdAudiogram> SpeechReceptionThresholdAudiogram {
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
        public System.Collections.Generic.List<CustomData> CustomData {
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

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasData {
            get {
                return this.ToneThresholdAudiogram.Any() || this.UncomfortableLevel.Any() || this.MostComfortableLevel.Any()
                       || this.SpeechDiscriminationAudiogram.Any() || this.SpeechReceptionThresholdAudiogram.Any();
            }
        }
    }
}
