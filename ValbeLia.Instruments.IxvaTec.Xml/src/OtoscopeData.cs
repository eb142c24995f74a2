namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OtoscopeData {
        
        private System.Collections.Generic.List<OtoscopeEntry> otoscopeEntryField = new System.Collections.Generic.List<OtoscopeEntry>();
        
        [System.Xml.Serialization.XmlElementAttribute("OtoscopeEntry")]
        public System.Collections.Generic.List<OtoscopeEntry> OtoscopeEntry {
            get {
                return this.otoscopeEntryField;
            }
            set {
                this.otoscopeEntryField = value;
            }
        }
    }
}
