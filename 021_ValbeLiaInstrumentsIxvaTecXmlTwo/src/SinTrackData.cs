namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SinTrackData {
        
        private string cdNameField;
        
        private string wordlistNameField;
        
        private SinTrackDataSentence[] sentenceField;
        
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
        public SinTrackDataSentence[] Sentence {
            get {
                return this.sentenceField;
            }
            set {
                this.sentenceField = value;
            }
        }
    }
}
