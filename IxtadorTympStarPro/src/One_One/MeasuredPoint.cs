namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One {
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public class MeasuredPoint {
        private Label labelField;

        private string timeField;

        private string totalTimeField;

        private TimeFromStimulus timeFromStimulusField;

        private string eventDescriptionField;

        private string eventArgField;

        public Label Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }

        public string Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }

        public string TotalTime {
            get {
                return this.totalTimeField;
            }
            set {
                this.totalTimeField = value;
            }
        }

        public TimeFromStimulus TimeFromStimulus {
            get {
                return this.timeFromStimulusField;
            }
            set {
                this.timeFromStimulusField = value;
            }
        }

        public string EventDescription {
            get {
                return this.eventDescriptionField;
            }
            set {
                this.eventDescriptionField = value;
            }
        }

        public string EventArg {
            get {
                return this.eventArgField;
            }
            set {
                this.eventArgField = value;
            }
        }
    }
}
