namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SpeechData {
        private StengerType stengerField;

        private bool stengerFieldSpecified;

        private SpeechDataSpeechTest[] speechTestField;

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
        public SpeechDataSpeechTest[] SpeechTest {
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
        private SpeechMeasConditionsRecord[] speechMeasurementConditionsField;

        private SpeechPointsRecord[] speechResultPointField;

        private SpeechCurveRecord[] speechResultCurveField;

        private SpeechTestType testTypeField;

        [System.Xml.Serialization.XmlElementAttribute("SpeechMeasurementConditions")]
        public SpeechMeasConditionsRecord[] SpeechMeasurementConditions {
            get {
                return this.speechMeasurementConditionsField;
            }
            set {
                this.speechMeasurementConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SpeechResultPoint")]
        public SpeechPointsRecord[] SpeechResultPoint {
            get {
                return this.speechResultPointField;
            }
            set {
                this.speechResultPointField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SpeechResultCurve")]
        public SpeechCurveRecord[] SpeechResultCurve {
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
