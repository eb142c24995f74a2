namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public class ReflexDataGroup
    {

        private EarSide earSideField;

        private TestErrorCode testErrorCodeField;

        private ReflexType reflexTypeField;

        private Stimulus stimulusField;

        private StimulusEar stimulusEarField;

        private StimulusType stimulusTypeField;

        private int clickRateField;

        private ProbeToneFrequency probeToneFrequencyField;

        private string thresholdField;

        private bool thresholdSeekField;

        private ReflexResult reflexResultField;

        private bool autoSequenceField;

        private ReflexTiming reflexTimingField;

        private double startIntensityField;

        private bool startIntensityFieldSpecified;

        private double stopIntensityField;

        private bool stopIntensityFieldSpecified;

        private double thresholdLevelField;

        private string testIdField;

        private ReflexData[] itemsField;

        private Inversion[] inversionsField;

        private string guidField;

        private System.DateTime testTimeField;

        /// <remarks/>
        public EarSide EarSide
        {
            get
            {
                return this.earSideField;
            }
            set
            {
                this.earSideField = value;
            }
        }

        /// <remarks/>
        public TestErrorCode TestErrorCode
        {
            get
            {
                return this.testErrorCodeField;
            }
            set
            {
                this.testErrorCodeField = value;
            }
        }

        /// <remarks/>
        public ReflexType ReflexType
        {
            get
            {
                return this.reflexTypeField;
            }
            set
            {
                this.reflexTypeField = value;
            }
        }

        /// <remarks/>
        public Stimulus Stimulus
        {
            get
            {
                return this.stimulusField;
            }
            set
            {
                this.stimulusField = value;
            }
        }

        /// <remarks/>
        public StimulusEar StimulusEar
        {
            get
            {
                return this.stimulusEarField;
            }
            set
            {
                this.stimulusEarField = value;
            }
        }

        /// <remarks/>
        public StimulusType StimulusType
        {
            get
            {
                return this.stimulusTypeField;
            }
            set
            {
                this.stimulusTypeField = value;
            }
        }

        /// <remarks/>
        public int ClickRate
        {
            get
            {
                return this.clickRateField;
            }
            set
            {
                this.clickRateField = value;
            }
        }

        /// <remarks/>
        public ProbeToneFrequency ProbeToneFrequency
        {
            get
            {
                return this.probeToneFrequencyField;
            }
            set
            {
                this.probeToneFrequencyField = value;
            }
        }

        /// <remarks/>
        public string Threshold
        {
            get
            {
                return this.thresholdField;
            }
            set
            {
                this.thresholdField = value;
            }
        }

        /// <remarks/>
        public bool ThresholdSeek
        {
            get
            {
                return this.thresholdSeekField;
            }
            set
            {
                this.thresholdSeekField = value;
            }
        }

        /// <remarks/>
        public ReflexResult ReflexResult
        {
            get
            {
                return this.reflexResultField;
            }
            set
            {
                this.reflexResultField = value;
            }
        }

        /// <remarks/>
        public bool AutoSequence
        {
            get
            {
                return this.autoSequenceField;
            }
            set
            {
                this.autoSequenceField = value;
            }
        }

        /// <remarks/>
        public ReflexTiming ReflexTiming
        {
            get
            {
                return this.reflexTimingField;
            }
            set
            {
                this.reflexTimingField = value;
            }
        }

        /// <remarks/>
        public double StartIntensity
        {
            get
            {
                return this.startIntensityField;
            }
            set
            {
                this.startIntensityField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartIntensitySpecified
        {
            get
            {
                return this.startIntensityFieldSpecified;
            }
            set
            {
                this.startIntensityFieldSpecified = value;
            }
        }

        /// <remarks/>
        public double StopIntensity
        {
            get
            {
                return this.stopIntensityField;
            }
            set
            {
                this.stopIntensityField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StopIntensitySpecified
        {
            get
            {
                return this.stopIntensityFieldSpecified;
            }
            set
            {
                this.stopIntensityFieldSpecified = value;
            }
        }

        /// <remarks/>
        public double ThresholdLevel
        {
            get
            {
                return this.thresholdLevelField;
            }
            set
            {
                this.thresholdLevelField = value;
            }
        }

        /// <remarks/>
        public string TestId
        {
            get
            {
                return this.testIdField;
            }
            set
            {
                this.testIdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexData", IsNullable=false)]
        public ReflexData[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Inversion", IsNullable=false)]
        public Inversion[] Inversions
        {
            get
            {
                return this.inversionsField;
            }
            set
            {
                this.inversionsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid
        {
            get
            {
                return this.guidField;
            }
            set
            {
                this.guidField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime TestTime
        {
            get
            {
                return this.testTimeField;
            }
            set
            {
                this.testTimeField = value;
            }
        }
    }
}
