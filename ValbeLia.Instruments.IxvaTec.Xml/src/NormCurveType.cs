namespace EvnoVik {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class NormCurveType {
        private System.Collections.Generic.List<NormCurveDataTypeXYData> phoneMultiCurveField = new System.Collections.Generic.List<NormCurveDataTypeXYData>();

        private System.Collections.Generic.List<NormCurveDataTypeXYData> phoneSingleCurveField = new System.Collections.Generic.List<NormCurveDataTypeXYData>();

        private System.Collections.Generic.List<NormCurveDataTypeXYData> fFMultiCurveField = new System.Collections.Generic.List<NormCurveDataTypeXYData>();

        private System.Collections.Generic.List<NormCurveDataTypeXYData> fFSingleCurveField = new System.Collections.Generic.List<NormCurveDataTypeXYData>();

        [System.Xml.Serialization.XmlArrayItemAttribute("XYData", IsNullable = false)]
        public System.Collections.Generic.List<NormCurveDataTypeXYData> PhoneMultiCurve {
            get {
                return this.phoneMultiCurveField;
            }
            set {
                this.phoneMultiCurveField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("XYData", IsNullable = false)]
        public System.Collections.Generic.List<NormCurveDataTypeXYData> PhoneSingleCurve {
            get {
                return this.phoneSingleCurveField;
            }
            set {
                this.phoneSingleCurveField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("XYData", IsNullable = false)]
        public System.Collections.Generic.List<NormCurveDataTypeXYData> FFMultiCurve {
            get {
                return this.fFMultiCurveField;
            }
            set {
                this.fFMultiCurveField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("XYData", IsNullable = false)]
        public System.Collections.Generic.List<NormCurveDataTypeXYData> FFSingleCurve {
            get {
                return this.fFSingleCurveField;
            }
            set {
                this.fFSingleCurveField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class NormCurveDataTypeXYData {
        private double intensityField;

        private double percentageField;

        public double Intensity {
            get {
                return this.intensityField;
            }
            set {
                this.intensityField = value;
            }
        }

        public double Percentage {
            get {
                return this.percentageField;
            }
            set {
                this.percentageField = value;
            }
        }
    }
}
