namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OtoscopeAnnotation {
        
        private System.Collections.Generic.List<OtoAnnotationEntry> otoAnnotationField = new System.Collections.Generic.List<OtoAnnotationEntry>();
        
        [System.Xml.Serialization.XmlElementAttribute("OtoAnnotation")]
        public System.Collections.Generic.List<OtoAnnotationEntry> OtoAnnotation {
            get {
                return this.otoAnnotationField;
            }
            set {
                this.otoAnnotationField = value;
            }
        }
    }
}
