namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OtoscopeEntry {
        
        private int imageTypeField;
        
        private EarSide earSideField;
        
        private string encodedImageField;
        
        private string commentField;
        
        private OtoscopeAnnotation annotationsField;
        
        private string imageTypeLabelField;
        
        private System.DateTime captureDateTimeField;
        
        public int ImageType {
            get {
                return this.imageTypeField;
            }
            set {
                this.imageTypeField = value;
            }
        }
        
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }
        
        public string EncodedImage {
            get {
                return this.encodedImageField;
            }
            set {
                this.encodedImageField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        public OtoscopeAnnotation Annotations {
            get {
                return this.annotationsField;
            }
            set {
                this.annotationsField = value;
            }
        }
        
        public string ImageTypeLabel {
            get {
                return this.imageTypeLabelField;
            }
            set {
                this.imageTypeLabelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime CaptureDateTime {
            get {
                return this.captureDateTimeField;
            }
            set {
                this.captureDateTimeField = value;
            }
        }
    }
}
