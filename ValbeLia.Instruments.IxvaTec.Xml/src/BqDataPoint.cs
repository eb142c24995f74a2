namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BqDataPoint {
        
        private EarSide earSideField;
        
        private double sNRLossAvgField;
        
        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }
        
        public double SNRLossAvg {
            get {
                return this.sNRLossAvgField;
            }
            set {
                this.sNRLossAvgField = value;
            }
        }
    }
}
