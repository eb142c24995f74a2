using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SisiData {
        
        private System.Collections.Generic.List<SisiDataSisiTest> sisiTestField = new System.Collections.Generic.List<SisiDataSisiTest>();
        
        [System.Xml.Serialization.XmlElementAttribute("SisiTest")]
        public System.Collections.Generic.List<SisiDataSisiTest> SisiTest {
            get {
                return this.sisiTestField;
            }
            set {
                this.sisiTestField = value;
            }
        }
    }
}
