namespace EvnoVik {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ToneThresholdAudiogram {
        
        private AudMeasurementConditions audMeasurementConditionsField;
        
        private System.Collections.Generic.List<AudTonePoint> audTonePointsField = new System.Collections.Generic.List<AudTonePoint>();
        
        public AudMeasurementConditions AudMeasurementConditions {
            get {
                return this.audMeasurementConditionsField;
            }
            set {
                this.audMeasurementConditionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public System.Collections.Generic.List<AudTonePoint> AudTonePoints {
            get {
                return this.audTonePointsField;
            }
            set {
                this.audTonePointsField = value;
            }
        }
    }
}
