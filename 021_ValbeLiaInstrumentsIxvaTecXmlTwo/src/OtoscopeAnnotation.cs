namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OtoscopeAnnotation {
        
        private OtoAnnotationEntry[] otoAnnotationField;
        
        [System.Xml.Serialization.XmlElementAttribute("OtoAnnotation")]
        public OtoAnnotationEntry[] OtoAnnotation {
            get {
                return this.otoAnnotationField;
            }
            set {
                this.otoAnnotationField = value;
            }
        }
    }
}
