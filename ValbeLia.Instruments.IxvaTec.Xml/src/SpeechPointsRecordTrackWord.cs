namespace EvnoVik {
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SpeechPointsRecordTrackWord {
        
        private string textField;
        
        private int correctCountField;
        
        private int inCorrectCountField;
        
        private ulong bitmaskField;
        
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        public int CorrectCount {
            get {
                return this.correctCountField;
            }
            set {
                this.correctCountField = value;
            }
        }
        
        public int InCorrectCount {
            get {
                return this.inCorrectCountField;
            }
            set {
                this.inCorrectCountField = value;
            }
        }
        
        public ulong Bitmask {
            get {
                return this.bitmaskField;
            }
            set {
                this.bitmaskField = value;
            }
        }
    }
}
