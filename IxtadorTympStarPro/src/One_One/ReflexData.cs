namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One {
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public class ReflexData {
        private EarSide earSideField;

        private ProbeToneFrequency probeToneFrequencyField;

        private Stimulus stimulusField;

        private StimulusEar stimulusEarField;

        private StimulusType stimulusTypeField;

        private double intensityLevelField;

        private double pressureField;

        private int onTimeField;

        private int offTimeField;

        private string peakField;

        private string reflexResultField;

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

        public Stimulus Stimulus {
            get {
                return this.stimulusField;
            }
            set {
                this.stimulusField = value;
            }
        }

        public StimulusEar StimulusEar {
            get {
                return this.stimulusEarField;
            }
            set {
                this.stimulusEarField = value;
            }
        }

        public StimulusType StimulusType {
            get {
                return this.stimulusTypeField;
            }
            set {
                this.stimulusTypeField = value;
            }
        }

        public double IntensityLevel {
            get {
                return this.intensityLevelField;
            }
            set {
                this.intensityLevelField = value;
            }
        }

        public double Pressure {
            get {
                return this.pressureField;
            }
            set {
                this.pressureField = value;
            }
        }

        public int OnTime {
            get {
                return this.onTimeField;
            }
            set {
                this.onTimeField = value;
            }
        }

        public int OffTime {
            get {
                return this.offTimeField;
            }
            set {
                this.offTimeField = value;
            }
        }

        public string Peak {
            get {
                return this.peakField;
            }
            set {
                this.peakField = value;
            }
        }

        public string ReflexResult {
            get {
                return this.reflexResultField;
            }
            set {
                this.reflexResultField = value;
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
