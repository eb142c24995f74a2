namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ScreenerData {
        
        private EarSide earSideField;
        
        private ProbeToneFrequency probeToneFrequencyField;
        
        private bool markedField;
        
        private TestErrorCode testErrorCodeField;
        
        private TympanometryDataGroup[] tympanometryDataSetField;
        
        private ReflexDataGroup[][] reflexDataSetsField;
        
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
        
        public bool Marked {
            get {
                return this.markedField;
            }
            set {
                this.markedField = value;
            }
        }
        
        public TestErrorCode TestErrorCode {
            get {
                return this.testErrorCodeField;
            }
            set {
                this.testErrorCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("TympanometryDataGroup", IsNullable=false)]
        public TympanometryDataGroup[] TympanometryDataSet {
            get {
                return this.tympanometryDataSetField;
            }
            set {
                this.tympanometryDataSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDataSet", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDataGroup", IsNullable=false, NestingLevel=1)]
        public ReflexDataGroup[][] ReflexDataSets {
            get {
                return this.reflexDataSetsField;
            }
            set {
                this.reflexDataSetsField = value;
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
