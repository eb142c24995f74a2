using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BkbSinDataCalculatedData {
        
        private BqDataPoint[] group1Field;
        
        private BqDataPoint[] group2Field;
        
        [System.Xml.Serialization.XmlElementAttribute("Group1")]
        public BqDataPoint[] Group1 {
            get {
                return this.group1Field;
            }
            set {
                this.group1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Group2")]
        public BqDataPoint[] Group2 {
            get {
                return this.group2Field;
            }
            set {
                this.group2Field = value;
            }
        }
    }
}
