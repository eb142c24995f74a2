namespace EvnoVik {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SpeechMeasConditionsRecord {
        private EarSide earSideField;

        private SignalTypeDevice stimulusSignalTypeField;

        private SignalOutputTypeDevice stimulusSignalOutputField;

        private HearingConditionDevice hearingConditionField;

        private SignalTypeDevice maskingSignalTypeField;

        private bool maskingSignalTypeFieldSpecified;

        private SignalOutputTypeDevice maskingSignalOutputField;

        private bool maskingSignalOutputFieldSpecified;

        private SpeechType speechTypeField;

        private string curveGuidField;

        private bool dualChannelBilateralStimulusField;

        private bool dualChannelBilateralStimulusFieldSpecified;

        private string gUIDField;

        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }

        public SignalTypeDevice StimulusSignalType {
            get {
                return this.stimulusSignalTypeField;
            }
            set {
                this.stimulusSignalTypeField = value;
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

        public HearingConditionDevice HearingCondition {
            get {
                return this.hearingConditionField;
            }
            set {
                this.hearingConditionField = value;
            }
        }

        public SignalTypeDevice MaskingSignalType {
            get {
                return this.maskingSignalTypeField;
            }
            set {
                this.maskingSignalTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaskingSignalTypeSpecified {
            get {
                return this.maskingSignalTypeFieldSpecified;
            }
            set {
                this.maskingSignalTypeFieldSpecified = value;
            }
        }

        public SignalOutputTypeDevice MaskingSignalOutput {
            get {
                return this.maskingSignalOutputField;
            }
            set {
                this.maskingSignalOutputField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaskingSignalOutputSpecified {
            get {
                return this.maskingSignalOutputFieldSpecified;
            }
            set {
                this.maskingSignalOutputFieldSpecified = value;
            }
        }

        public SpeechType SpeechType {
            get {
                return this.speechTypeField;
            }
            set {
                this.speechTypeField = value;
            }
        }

        public string CurveGuid {
            get {
                return this.curveGuidField;
            }
            set {
                this.curveGuidField = value;
            }
        }

        public bool DualChannelBilateralStimulus {
            get {
                return this.dualChannelBilateralStimulusField;
            }
            set {
                this.dualChannelBilateralStimulusField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DualChannelBilateralStimulusSpecified {
            get {
                return this.dualChannelBilateralStimulusFieldSpecified;
            }
            set {
                this.dualChannelBilateralStimulusFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string GUID {
            get {
                return this.gUIDField;
            }
            set {
                this.gUIDField = value;
            }
        }

        public virtual SpeechMeasConditionsRecord Clone() {
            return (SpeechMeasConditionsRecord)this.MemberwiseClone();
        }
    }
}
