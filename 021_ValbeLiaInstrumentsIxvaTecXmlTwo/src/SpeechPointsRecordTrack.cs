namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SpeechPointsRecordTrack {
        
        private string cdNameField;
        
        private string wordlistNameField;
        
        private SpeechPointsRecordTrackWord[] wordField;
        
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
        
        [System.Xml.Serialization.XmlElementAttribute("Word")]
        public SpeechPointsRecordTrackWord[] Word {
            get {
                return this.wordField;
            }
            set {
                this.wordField = value;
            }
        }
    }
}
