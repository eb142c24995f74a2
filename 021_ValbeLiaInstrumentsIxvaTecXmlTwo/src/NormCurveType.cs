namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class NormCurveType {
        private NormCurveDataTypeXYData[] phoneMultiCurveField;

        private NormCurveDataTypeXYData[] phoneSingleCurveField;

        private NormCurveDataTypeXYData[] fFMultiCurveField;

        private NormCurveDataTypeXYData[] fFSingleCurveField;

        [System.Xml.Serialization.XmlArrayItemAttribute("XYData", IsNullable = false)]
        public NormCurveDataTypeXYData[] PhoneMultiCurve {
            get {
                return this.phoneMultiCurveField;
            }
            set {
                this.phoneMultiCurveField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("XYData", IsNullable = false)]
        public NormCurveDataTypeXYData[] PhoneSingleCurve {
            get {
                return this.phoneSingleCurveField;
            }
            set {
                this.phoneSingleCurveField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("XYData", IsNullable = false)]
        public NormCurveDataTypeXYData[] FFMultiCurve {
            get {
                return this.fFMultiCurveField;
            }
            set {
                this.fFMultiCurveField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("XYData", IsNullable = false)]
        public NormCurveDataTypeXYData[] FFSingleCurve {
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
