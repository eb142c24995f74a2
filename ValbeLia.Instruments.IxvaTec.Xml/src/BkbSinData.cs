using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BkbSinData {
        
        private System.Collections.Generic.List<BkbSinDataBkbSinTest> bkbSinTestField = new System.Collections.Generic.List<BkbSinDataBkbSinTest>();
        
        private BkbSinDataCalculatedData calculatedDataField;
        
        private BkbSinDataAgeGroup ageGroupField;
        
        [System.Xml.Serialization.XmlElementAttribute("BkbSinTest")]
        public System.Collections.Generic.List<BkbSinDataBkbSinTest> BkbSinTest {
            get {
                return this.bkbSinTestField;
            }
            set {
                this.bkbSinTestField = value;
            }
        }
        
        public BkbSinDataCalculatedData CalculatedData {
            get {
                return this.calculatedDataField;
            }
            set {
                this.calculatedDataField = value;
            }
        }
        
        public BkbSinDataAgeGroup AgeGroup {
            get {
                return this.ageGroupField;
            }
            set {
                this.ageGroupField = value;
            }
        }
    }
}
