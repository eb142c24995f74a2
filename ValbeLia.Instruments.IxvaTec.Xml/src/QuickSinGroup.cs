namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class QuickSinGroup {
        
        private System.Collections.Generic.List<BqDataPoint> basicField = new System.Collections.Generic.List<BqDataPoint>();
        
        private System.Collections.Generic.List<BqDataPoint> hfeField = new System.Collections.Generic.List<BqDataPoint>();
        
        private System.Collections.Generic.List<BqDataPoint> hfeLpField = new System.Collections.Generic.List<BqDataPoint>();
        
        [System.Xml.Serialization.XmlElementAttribute("Basic")]
        public System.Collections.Generic.List<BqDataPoint> Basic {
            get {
                return this.basicField;
            }
            set {
                this.basicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Hfe")]
        public System.Collections.Generic.List<BqDataPoint> Hfe {
            get {
                return this.hfeField;
            }
            set {
                this.hfeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("HfeLp")]
        public System.Collections.Generic.List<BqDataPoint> HfeLp {
            get {
                return this.hfeLpField;
            }
            set {
                this.hfeLpField = value;
            }
        }
    }
}
