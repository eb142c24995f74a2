namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SinTrackData {
        
        private string cdNameField;
        
        private string wordlistNameField;
        
        private System.Collections.Generic.List<SinTrackDataSentence> sentenceField = new System.Collections.Generic.List<SinTrackDataSentence>();
        
        public string CdName {
            get {
                return this.cdNameField;
            }
            set {
                this.cdNameField = value;
            }
        }
        
        public string WordlistName {
            get {
                return this.wordlistNameField;
            }
            set {
                this.wordlistNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Sentence")]
        public System.Collections.Generic.List<SinTrackDataSentence> Sentence {
            get {
                return this.sentenceField;
            }
            set {
                this.sentenceField = value;
            }
        }
    }
}
