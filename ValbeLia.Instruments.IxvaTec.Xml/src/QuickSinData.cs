namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class QuickSinData {
        
        private System.Collections.Generic.List<QuickSinDataQuickSinTest> quickSinTestField = new System.Collections.Generic.List<QuickSinDataQuickSinTest>();
        
        private QuickSinDataCalculatedData calculatedDataField;
        
        [System.Xml.Serialization.XmlElementAttribute("QuickSinTest")]
        public System.Collections.Generic.List<QuickSinDataQuickSinTest> QuickSinTest {
            get {
                return this.quickSinTestField;
            }
            set {
                this.quickSinTestField = value;
            }
        }
        
        public QuickSinDataCalculatedData CalculatedData {
            get {
                return this.calculatedDataField;
            }
            set {
                this.calculatedDataField = value;
            }
        }
    }
}
