namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OtoscopeData {
        
        private OtoscopeEntry[] otoscopeEntryField;
        
        [System.Xml.Serialization.XmlElementAttribute("OtoscopeEntry")]
        public OtoscopeEntry[] OtoscopeEntry {
            get {
                return this.otoscopeEntryField;
            }
            set {
                this.otoscopeEntryField = value;
            }
        }
    }
}
