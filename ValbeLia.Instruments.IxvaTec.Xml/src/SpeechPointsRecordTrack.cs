namespace EvnoVik {
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SpeechPointsRecordTrack {
        
        private string cdNameField;
        
        private string wordlistNameField;
        
        private System.Collections.Generic.List<SpeechPointsRecordTrackWord> wordField = new System.Collections.Generic.List<SpeechPointsRecordTrackWord>();
        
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
        public System.Collections.Generic.List<SpeechPointsRecordTrackWord> Word {
            get {
                return this.wordField;
            }
            set {
                this.wordField = value;
            }
        }
    }
}
