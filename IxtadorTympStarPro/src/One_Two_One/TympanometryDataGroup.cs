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
    public class TympanometryDataGroup
    {

        private EarSide earSideField;

        private ProbeToneFrequency probeToneFrequencyField;

        private bool markedField;

        private TestErrorCode testErrorCodeField;

        private TestType testTypeField;

        private int sweepRateField;

        private PressureRange pressureRangeField;

        private bool autoSequenceField;

        private string currentTympDataField;

        private bool compensatedField;

        private Admittance admittanceField;

        private BaselineConfiguration baselineConfigurationField;

        private DataScaling dataScalingField;

        private TympanometryData[] itemsField;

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
        public bool Marked
        {
            get
            {
                return this.markedField;
            }
            set
            {
                this.markedField = value;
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
        public TestType TestType
        {
            get
            {
                return this.testTypeField;
            }
            set
            {
                this.testTypeField = value;
            }
        }

        /// <remarks/>
        public int SweepRate
        {
            get
            {
                return this.sweepRateField;
            }
            set
            {
                this.sweepRateField = value;
            }
        }

        /// <remarks/>
        public PressureRange PressureRange
        {
            get
            {
                return this.pressureRangeField;
            }
            set
            {
                this.pressureRangeField = value;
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
        public string CurrentTympData
        {
            get
            {
                return this.currentTympDataField;
            }
            set
            {
                this.currentTympDataField = value;
            }
        }

        /// <remarks/>
        public bool Compensated
        {
            get
            {
                return this.compensatedField;
            }
            set
            {
                this.compensatedField = value;
            }
        }

        /// <remarks/>
        public Admittance Admittance
        {
            get
            {
                return this.admittanceField;
            }
            set
            {
                this.admittanceField = value;
            }
        }

        /// <remarks/>
        public BaselineConfiguration BaselineConfiguration
        {
            get
            {
                return this.baselineConfigurationField;
            }
            set
            {
                this.baselineConfigurationField = value;
            }
        }

        /// <remarks/>
        public DataScaling DataScaling
        {
            get
            {
                return this.dataScalingField;
            }
            set
            {
                this.dataScalingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("TympanometryData", IsNullable=false)]
        public TympanometryData[] Items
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public class DataScaling
    {

        private AxisScaling xAxisScalingField;

        private AxisScaling yAxisScalingField;

        /// <remarks/>
        public AxisScaling XAxisScaling
        {
            get
            {
                return this.xAxisScalingField;
            }
            set
            {
                this.xAxisScalingField = value;
            }
        }

        /// <remarks/>
        public AxisScaling YAxisScaling
        {
            get
            {
                return this.yAxisScalingField;
            }
            set
            {
                this.yAxisScalingField = value;
            }
        }
    }

}
