namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class Session {
        
        private string guidField;
        
        private DeviceInfo deviceInfoField;
        
        private string reportField;
        
        private Module moduleField;
        
        private string reliabilityField;
        
        private string examinerField;
        
        private string probeSerialNumberField;
        
        private TestDataSettings testDataSettingsField;
        
        private TestDataSet testDataSetField;
        
        private ScreenerData[] screenerTestDataSetField;
        
        private System.DateTime createdField;
        
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        public DeviceInfo DeviceInfo {
            get {
                return this.deviceInfoField;
            }
            set {
                this.deviceInfoField = value;
            }
        }
        
        public string Report {
            get {
                return this.reportField;
            }
            set {
                this.reportField = value;
            }
        }

        public Module Module {
            get {
                return this.moduleField;
            }
            set {
                this.moduleField = value;
            }
        }
        
        public string Reliability {
            get {
                return this.reliabilityField;
            }
            set {
                this.reliabilityField = value;
            }
        }
        
        public string Examiner {
            get {
                return this.examinerField;
            }
            set {
                this.examinerField = value;
            }
        }
        
        public string ProbeSerialNumber {
            get {
                return this.probeSerialNumberField;
            }
            set {
                this.probeSerialNumberField = value;
            }
        }
        
        public TestDataSettings TestDataSettings {
            get {
                return this.testDataSettingsField;
            }
            set {
                this.testDataSettingsField = value;
            }
        }
        
        public TestDataSet TestDataSet {
            get {
                return this.testDataSetField;
            }
            set {
                this.testDataSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ScreenerData", IsNullable=false)]
        public ScreenerData[] ScreenerTestDataSet {
            get {
                return this.screenerTestDataSetField;
            }
            set {
                this.screenerTestDataSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime Created {
            get {
                return this.createdField;
            }
            set {
                this.createdField = value;
            }
        }
    }
}
