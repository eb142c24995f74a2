namespace ValbeLia.Instruments.IxvaTec.Xml.Two_One {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PureToneData {
        private StengerType stengerField;

        private bool stengerFieldSpecified;

        private PtaData[] pTAsField;

        private SiiData[] sIIsField;

        private PureToneDataPureToneTest[] pureToneTestField;

        public StengerType Stenger {
            get {
                return this.stengerField;
            }
            set {
                this.stengerField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StengerSpecified {
            get {
                return this.stengerFieldSpecified;
            }
            set {
                this.stengerFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Pta", IsNullable = false)]
        public PtaData[] PTAs {
            get {
                return this.pTAsField;
            }
            set {
                this.pTAsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Sii", IsNullable = false)]
        public SiiData[] SIIs {
            get {
                return this.sIIsField;
            }
            set {
                this.sIIsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PureToneTest")]
        public PureToneDataPureToneTest[] PureToneTest {
            get {
                return this.pureToneTestField;
            }
            set {
                this.pureToneTestField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PureToneDataPureToneTest {
        private AudMeasConditionsRecord[] audMeasurementConditionsField;

        private AudTonePointRecord[] audTonePointField;

        private AudTestType testTypeField;

        [System.Xml.Serialization.XmlElementAttribute("AudMeasurementConditions")]
        public AudMeasConditionsRecord[] AudMeasurementConditions {
            get {
                return this.audMeasurementConditionsField;
            }
            set {
                this.audMeasurementConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AudTonePoint")]
        public AudTonePointRecord[] AudTonePoint {
            get {
                return this.audTonePointField;
            }
            set {
                this.audTonePointField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AudTestType TestType {
            get {
                return this.testTypeField;
            }
            set {
                this.testTypeField = value;
            }
        }
    }
}
