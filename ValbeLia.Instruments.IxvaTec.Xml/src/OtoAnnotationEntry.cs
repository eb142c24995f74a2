namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OtoAnnotationEntry {
        
        private int annotationTypeField;
        
        private string textField;
        
        private string annotationConfigurationField;
        
        public int AnnotationType {
            get {
                return this.annotationTypeField;
            }
            set {
                this.annotationTypeField = value;
            }
        }
        
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        public string AnnotationConfiguration {
            get {
                return this.annotationConfigurationField;
            }
            set {
                this.annotationConfigurationField = value;
            }
        }
    }
}
