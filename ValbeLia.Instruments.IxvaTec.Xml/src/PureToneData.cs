namespace EvnoVik {
    using System.Linq;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PureToneData {
        private StengerType stengerField;

        private bool stengerFieldSpecified;

        private System.Collections.Generic.List<PtaData> pTAsField = new System.Collections.Generic.List<PtaData>();

        private System.Collections.Generic.List<SiiData> sIIsField = new System.Collections.Generic.List<SiiData>();

        private System.Collections.Generic.List<PureToneDataPureToneTest> pureToneTestField = new System.Collections.Generic.List<PureToneDataPureToneTest>();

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
        public System.Collections.Generic.List<PtaData> PTAs {
            get {
                return this.pTAsField;
            }
            set {
                this.pTAsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Sii", IsNullable = false)]
        public System.Collections.Generic.List<SiiData> SIIs {
            get {
                return this.sIIsField;
            }
            set {
                this.sIIsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PureToneTest")]
        public System.Collections.Generic.List<PureToneDataPureToneTest> PureToneTest {
            get {
                return this.pureToneTestField;
            }
            set {
                this.pureToneTestField = value;
            }
        }

        public virtual string Serialize() {
            return SessionXml.Serialize(this, System.Text.Encoding.UTF8);
        }

        public static PureToneData Deserialize(string xml) {
            return SessionXml.Deserialize<PureToneData>(xml);
        }

        /// <summary>
        /// Builds the drawing record (AudLogicRecord) of every tone point that has none yet, from its
        /// test type and measurement condition. A point whose transducer is a high-frequency phone
        /// of the device becomes an HF-phone record. Points without a condition are left as they are.
        /// </summary>
        public static void CreateAudiogramPointFromTonePoint(PureToneData pureToneData, DeviceInfoType deviceInfo) {
            if (pureToneData == null) {
                return;
            }

            foreach (var test in pureToneData.PureToneTest.Where(t => t != null)) {
                foreach (var condition in test.AudMeasurementConditions.Where(c => c != null)) {
                    condition.TestType = test.TestType;
                }

                foreach (var point in test.AudTonePoint.Where(p => p != null && p.Wrapper == null)) {
                    var condition = test.AudMeasurementConditions.FirstOrDefault(c => c != null && c.GUID == point.AudMeasConditionGUID);
                    if (condition == null) {
                        continue;
                    }

                    var isHfPhone = deviceInfo?.Transducers?.Transducer.Any(t => t.GUID == point.TransducerGuid && t.Type == TransducerType.HFPhone) == true;
                    var provider = new EvnoVik.TestData.PureTone.AudLogicRecordFactoryProvider(point.StimulusFrequency, point.StimulusLevel, point.TransducerGuid,
                        point.MaskingFrequency, point.MaskingLevel, point.MaskingTransducerGuid, point.MaskingEarSide, point.TonePointStatus, condition, test.TestType);
                    provider.GetCreateAudLogicRecordFromAudTonePointRecordFactory(point, isHfPhone)?.CreateAudLogicRecordFromAudTonePointRecord();
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PureToneDataPureToneTest {
        private System.Collections.Generic.List<AudMeasConditionsRecord> audMeasurementConditionsField = new System.Collections.Generic.List<AudMeasConditionsRecord>();

        private System.Collections.Generic.List<AudTonePointRecord> audTonePointField = new System.Collections.Generic.List<AudTonePointRecord>();

        private AudTestType testTypeField;

        [System.Xml.Serialization.XmlElementAttribute("AudMeasurementConditions")]
        public System.Collections.Generic.List<AudMeasConditionsRecord> AudMeasurementConditions {
            get {
                return this.audMeasurementConditionsField;
            }
            set {
                this.audMeasurementConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AudTonePoint")]
        public System.Collections.Generic.List<AudTonePointRecord> AudTonePoint {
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

        /// <summary>Whether the chart joins every pair of neighbouring points of a curve; set by the
        /// chart before it draws, never stored.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsLineFullyConnected { get; set; }
    }
}
