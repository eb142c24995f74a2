using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SisiData {
        
        private SisiDataSisiTest[] sisiTestField;
        
        [System.Xml.Serialization.XmlElementAttribute("SisiTest")]
        public SisiDataSisiTest[] SisiTest {
            get {
                return this.sisiTestField;
            }
            set {
                this.sisiTestField = value;
            }
        }
    }
}
