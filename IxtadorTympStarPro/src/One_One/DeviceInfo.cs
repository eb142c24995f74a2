namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One {
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public class DeviceInfo {
        private string serialField;

        private string licenseNumberField;

        private string deviceNameField;

        private string lastCalDateField;

        public string Serial {
            get {
                return this.serialField;
            }
            set {
                this.serialField = value;
            }
        }

        public string LicenseNumber {
            get {
                return this.licenseNumberField;
            }
            set {
                this.licenseNumberField = value;
            }
        }

        public string DeviceName {
            get {
                return this.deviceNameField;
            }
            set {
                this.deviceNameField = value;
            }
        }

        public string LastCalDate {
            get {
                return this.lastCalDateField;
            }
            set {
                this.lastCalDateField = value;
            }
        }
    }
}
