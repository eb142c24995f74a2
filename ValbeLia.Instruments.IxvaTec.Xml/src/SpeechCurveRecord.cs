namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SpeechCurveRecord {
        
        private string speechMeasConditionGUIDField;
        
        private int pbMaxField;
        
        private int pbMinField;
        
        private int rollOverIndexField;
        
        private string wordlistNameField;
        
        public string SpeechMeasConditionGUID {
            get {
                return this.speechMeasConditionGUIDField;
            }
            set {
                this.speechMeasConditionGUIDField = value;
            }
        }
        
        public int PbMax {
            get {
                return this.pbMaxField;
            }
            set {
                this.pbMaxField = value;
            }
        }
        
        public int PbMin {
            get {
                return this.pbMinField;
            }
            set {
                this.pbMinField = value;
            }
        }
        
        public int RollOverIndex {
            get {
                return this.rollOverIndexField;
            }
            set {
                this.rollOverIndexField = value;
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
    }
}
