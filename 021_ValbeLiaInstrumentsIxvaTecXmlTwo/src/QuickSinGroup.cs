namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class QuickSinGroup {
        
        private BqDataPoint[] basicField;
        
        private BqDataPoint[] hfeField;
        
        private BqDataPoint[] hfeLpField;
        
        [System.Xml.Serialization.XmlElementAttribute("Basic")]
        public BqDataPoint[] Basic {
            get {
                return this.basicField;
            }
            set {
                this.basicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Hfe")]
        public BqDataPoint[] Hfe {
            get {
                return this.hfeField;
            }
            set {
                this.hfeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("HfeLp")]
        public BqDataPoint[] HfeLp {
            get {
                return this.hfeLpField;
            }
            set {
                this.hfeLpField = value;
            }
        }
    }
}
