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
    public class QuickSinDataCalculatedData {
        
        private QuickSinGroup group1Field;
        
        private QuickSinGroup group2Field;
        
        public QuickSinGroup Group1 {
            get {
                return this.group1Field;
            }
            set {
                this.group1Field = value;
            }
        }
        
        public QuickSinGroup Group2 {
            get {
                return this.group2Field;
            }
            set {
                this.group2Field = value;
            }
        }
    }
}
