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
    public class TestDataSettings
    {

        private TestDataContralateralEarSide testDataContralateralEarSideField;

        private bool testDataContralateralEarSideFieldSpecified;

        private ScreenerDataSettings screenerDataSettingsField;

        private TympanometryDataSettings tympanometryDataSettingsField;

        private ReflexDataSettings reflexDataSettingsField;

        private ReflexDecayDataSettings reflexDecayDataSettingsField;

        private ReflexLatencyDataSettings reflexLatencyDataSettingsField;

        private EtfPatulousDataSettings etfPatulousDataSettingsField;

        /// <remarks/>
        public TestDataContralateralEarSide TestDataContralateralEarSide
        {
            get
            {
                return this.testDataContralateralEarSideField;
            }
            set
            {
                this.testDataContralateralEarSideField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TestDataContralateralEarSideSpecified
        {
            get
            {
                return this.testDataContralateralEarSideFieldSpecified;
            }
            set
            {
                this.testDataContralateralEarSideFieldSpecified = value;
            }
        }

        /// <remarks/>
        public ScreenerDataSettings ScreenerDataSettings
        {
            get
            {
                return this.screenerDataSettingsField;
            }
            set
            {
                this.screenerDataSettingsField = value;
            }
        }

        /// <remarks/>
        public TympanometryDataSettings TympanometryDataSettings
        {
            get
            {
                return this.tympanometryDataSettingsField;
            }
            set
            {
                this.tympanometryDataSettingsField = value;
            }
        }

        /// <remarks/>
        public ReflexDataSettings ReflexDataSettings
        {
            get
            {
                return this.reflexDataSettingsField;
            }
            set
            {
                this.reflexDataSettingsField = value;
            }
        }

        /// <remarks/>
        public ReflexDecayDataSettings ReflexDecayDataSettings
        {
            get
            {
                return this.reflexDecayDataSettingsField;
            }
            set
            {
                this.reflexDecayDataSettingsField = value;
            }
        }

        /// <remarks/>
        public ReflexLatencyDataSettings ReflexLatencyDataSettings
        {
            get
            {
                return this.reflexLatencyDataSettingsField;
            }
            set
            {
                this.reflexLatencyDataSettingsField = value;
            }
        }

        /// <remarks/>
        public EtfPatulousDataSettings EtfPatulousDataSettings
        {
            get
            {
                return this.etfPatulousDataSettingsField;
            }
            set
            {
                this.etfPatulousDataSettingsField = value;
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
    public class ScreenerDataSettings
    {

        private ScreenerDataSettingsTympanometryDataSettings tympanometryDataSettingsField;

        /// <remarks/>
        public ScreenerDataSettingsTympanometryDataSettings TympanometryDataSettings
        {
            get
            {
                return this.tympanometryDataSettingsField;
            }
            set
            {
                this.tympanometryDataSettingsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public class ScreenerDataSettingsTympanometryDataSettings
    {

        private Gradient gradientField;

        /// <remarks/>
        public Gradient Gradient
        {
            get
            {
                return this.gradientField;
            }
            set
            {
                this.gradientField = value;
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
    public class TympanometryDataSettings
    {

        private Gradient gradientField;

        /// <remarks/>
        public Gradient Gradient
        {
            get
            {
                return this.gradientField;
            }
            set
            {
                this.gradientField = value;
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
    public class ReflexDataSettings
    {

        private int preStimulusTimeField;

        private TimeScaling[] timeScalingsField;

        private AdmittanceScaling[] admittanceScalingsField;

        private Admittance admittanceField;

        private int clickRateField;

        /// <remarks/>
        public int PreStimulusTime
        {
            get
            {
                return this.preStimulusTimeField;
            }
            set
            {
                this.preStimulusTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings
        {
            get
            {
                return this.timeScalingsField;
            }
            set
            {
                this.timeScalingsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings
        {
            get
            {
                return this.admittanceScalingsField;
            }
            set
            {
                this.admittanceScalingsField = value;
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
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public class ReflexDecayDataSettings
    {

        private int preStimulusTimeField;

        private TimeScaling[] timeScalingsField;

        private AdmittanceScaling[] admittanceScalingsField;

        private Admittance admittanceField;

        private int clickRateField;

        /// <remarks/>
        public int PreStimulusTime
        {
            get
            {
                return this.preStimulusTimeField;
            }
            set
            {
                this.preStimulusTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings
        {
            get
            {
                return this.timeScalingsField;
            }
            set
            {
                this.timeScalingsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings
        {
            get
            {
                return this.admittanceScalingsField;
            }
            set
            {
                this.admittanceScalingsField = value;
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
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public class ReflexLatencyDataSettings
    {

        private int preStimulusTimeField;

        private TimeScaling[] timeScalingsField;

        private AdmittanceScaling[] admittanceScalingsField;

        private Admittance admittanceField;

        private int clickRateField;

        private string measurementProtocolField;

        /// <remarks/>
        public int PreStimulusTime
        {
            get
            {
                return this.preStimulusTimeField;
            }
            set
            {
                this.preStimulusTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings
        {
            get
            {
                return this.timeScalingsField;
            }
            set
            {
                this.timeScalingsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings
        {
            get
            {
                return this.admittanceScalingsField;
            }
            set
            {
                this.admittanceScalingsField = value;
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
        public string MeasurementProtocol
        {
            get
            {
                return this.measurementProtocolField;
            }
            set
            {
                this.measurementProtocolField = value;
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
    public class EtfPatulousDataSettings
    {

        private int preStimulusTimeField;

        private TimeScaling[] timeScalingsField;

        private AdmittanceScaling[] admittanceScalingsField;

        private Admittance admittanceField;

        private int clickRateField;

        /// <remarks/>
        public int PreStimulusTime
        {
            get
            {
                return this.preStimulusTimeField;
            }
            set
            {
                this.preStimulusTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public TimeScaling[] TimeScalings
        {
            get
            {
                return this.timeScalingsField;
            }
            set
            {
                this.timeScalingsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdmittanceScaling[] AdmittanceScalings
        {
            get
            {
                return this.admittanceScalingsField;
            }
            set
            {
                this.admittanceScalingsField = value;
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
    }

}
