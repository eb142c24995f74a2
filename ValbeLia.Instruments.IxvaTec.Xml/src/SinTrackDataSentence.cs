namespace EvnoVik {
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SinTrackDataSentence {
        
        private string textField;
        
        private int correctRepeatedField;
        
        private int signalToNoiseField;
        
        private int defaultSignalToNoiseField;
        
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        public int CorrectRepeated {
            get {
                return this.correctRepeatedField;
            }
            set {
                this.correctRepeatedField = value;
            }
        }
        
        public int SignalToNoise {
            get {
                return this.signalToNoiseField;
            }
            set {
                this.signalToNoiseField = value;
            }
        }
        
        public int DefaultSignalToNoise {
            get {
                return this.defaultSignalToNoiseField;
            }
            set {
                this.defaultSignalToNoiseField = value;
            }
        }
    }
}
