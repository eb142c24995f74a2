namespace EvnoVik {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PtaData {
        private double ptaValueField;

        private EarSide earSideField;

        private SignalOutputTypeDevice stimulusSignalOutputField;

        public double PtaValue {
            get {
                return this.ptaValueField;
            }
            set {
                this.ptaValueField = value;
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

        public SignalOutputTypeDevice StimulusSignalOutput {
            get {
                return this.stimulusSignalOutputField;
            }
            set {
                this.stimulusSignalOutputField = value;
            }
        }
    }
}
