using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace EvnoVik {
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BkbSinDataCalculatedData {
        
        private System.Collections.Generic.List<BqDataPoint> group1Field = new System.Collections.Generic.List<BqDataPoint>();
        
        private System.Collections.Generic.List<BqDataPoint> group2Field = new System.Collections.Generic.List<BqDataPoint>();
        
        [System.Xml.Serialization.XmlElementAttribute("Group1")]
        public System.Collections.Generic.List<BqDataPoint> Group1 {
            get {
                return this.group1Field;
            }
            set {
                this.group1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Group2")]
        public System.Collections.Generic.List<BqDataPoint> Group2 {
            get {
                return this.group2Field;
            }
            set {
                this.group2Field = value;
            }
        }
    }
}
