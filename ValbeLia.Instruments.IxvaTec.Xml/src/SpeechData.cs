namespace EvnoVik {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SpeechData {
        private StengerType stengerField;

        private bool stengerFieldSpecified;

        private System.Collections.Generic.List<SpeechDataSpeechTest> speechTestField = new System.Collections.Generic.List<SpeechDataSpeechTest>();

        public StengerType Stenger {
            get {
                return this.stengerField;
            }
            set {
                this.stengerField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StengerSpecified {
            get {
                return this.stengerFieldSpecified;
            }
            set {
                this.stengerFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SpeechTest")]
        public System.Collections.Generic.List<SpeechDataSpeechTest> SpeechTest {
            get {
                return this.speechTestField;
            }
            set {
                this.speechTestField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class SpeechDataSpeechTest {
        private System.Collections.Generic.List<SpeechMeasConditionsRecord> speechMeasurementConditionsField = new System.Collections.Generic.List<SpeechMeasConditionsRecord>();

        private System.Collections.Generic.List<SpeechPointsRecord> speechResultPointField = new System.Collections.Generic.List<SpeechPointsRecord>();

        private System.Collections.Generic.List<SpeechCurveRecord> speechResultCurveField = new System.Collections.Generic.List<SpeechCurveRecord>();

        private SpeechTestType testTypeField;

        [System.Xml.Serialization.XmlElementAttribute("SpeechMeasurementConditions")]
        public System.Collections.Generic.List<SpeechMeasConditionsRecord> SpeechMeasurementConditions {
            get {
                return this.speechMeasurementConditionsField;
            }
            set {
                this.speechMeasurementConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SpeechResultPoint")]
        public System.Collections.Generic.List<SpeechPointsRecord> SpeechResultPoint {
            get {
                return this.speechResultPointField;
            }
            set {
                this.speechResultPointField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SpeechResultCurve")]
        public System.Collections.Generic.List<SpeechCurveRecord> SpeechResultCurve {
            get {
                return this.speechResultCurveField;
            }
            set {
                this.speechResultCurveField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SpeechTestType TestType {
            get {
                return this.testTypeField;
            }
            set {
                this.testTypeField = value;
            }
        }
    }
}
