namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One {
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public class CalculatedValue {
        private Label labelField;

        private string timeField;

        private Label firstField;

        private Label secondField;

        private string operatorField;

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

        public Label First {
            get {
                return this.firstField;
            }
            set {
                this.firstField = value;
            }
        }

        public Label Second {
            get {
                return this.secondField;
            }
            set {
                this.secondField = value;
            }
        }

        public string Operator {
            get {
                return this.operatorField;
            }
            set {
                this.operatorField = value;
            }
        }
    }
}
