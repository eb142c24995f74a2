namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One {
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public class TympanometryData {
        private EarSide earSideField;

        private ProbeToneFrequency probeToneFrequencyField;

        private TestType testTypeField;

        private double volumeField;

        private double volumeGradientField;

        private double pressureGradientField;

        private TestDirection testDirectionField;

        private int startPressureField;

        private TympanometryDataTympanogramTypeY tympanogramTypeYField;

        private TympanometryDataTympanogramTypeBG tympanogramTypeBGField;

        private TympanometryPeak[] peaksField;

        private string pointsField;

        private string guidField;

        private System.DateTime testTimeField;

        public EarSide EarSide {
            get {
                return this.earSideField;
            }
            set {
                this.earSideField = value;
            }
        }

        public ProbeToneFrequency ProbeToneFrequency {
            get {
                return this.probeToneFrequencyField;
            }
            set {
                this.probeToneFrequencyField = value;
            }
        }

        public TestType TestType {
            get {
                return this.testTypeField;
            }
            set {
                this.testTypeField = value;
            }
        }

        public double Volume {
            get {
                return this.volumeField;
            }
            set {
                this.volumeField = value;
            }
        }

        public double VolumeGradient {
            get {
                return this.volumeGradientField;
            }
            set {
                this.volumeGradientField = value;
            }
        }

        public double PressureGradient {
            get {
                return this.pressureGradientField;
            }
            set {
                this.pressureGradientField = value;
            }
        }

        public TestDirection TestDirection {
            get {
                return this.testDirectionField;
            }
            set {
                this.testDirectionField = value;
            }
        }

        public int StartPressure {
            get {
                return this.startPressureField;
            }
            set {
                this.startPressureField = value;
            }
        }

        public TympanometryDataTympanogramTypeY TympanogramTypeY {
            get {
                return this.tympanogramTypeYField;
            }
            set {
                this.tympanogramTypeYField = value;
            }
        }

        public TympanometryDataTympanogramTypeBG TympanogramTypeBG {
            get {
                return this.tympanogramTypeBGField;
            }
            set {
                this.tympanogramTypeBGField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Peak", IsNullable = false)]
        public TympanometryPeak[] Peaks {
            get {
                return this.peaksField;
            }
            set {
                this.peaksField = value;
            }
        }

        public string Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime TestTime {
            get {
                return this.testTimeField;
            }
            set {
                this.testTimeField = value;
            }
        }
    }
}
