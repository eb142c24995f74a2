namespace EvnoVik {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SiiData {
        private double siiValueField;

        private EarSide earSideField;

        public double SiiValue {
            get {
                return this.siiValueField;
            }
            set {
                this.siiValueField = value;
            }
        }

        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }
    }
}
