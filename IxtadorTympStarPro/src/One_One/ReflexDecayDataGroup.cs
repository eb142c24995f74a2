namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
    public partial class ReflexDecayDataGroup {
        
        private EarSide earSideField;
        
        private ProbeToneFrequency probeToneFrequencyField;
        
        private TestErrorCode testErrorCodeField;
        
        private Inversion[] inversionsField;
        
        private int clickRateField;
        
        private ReflexResult reflexResultField;
        
        private bool autoSequenceField;
        
        private ReflexDecayData[] itemsField;
        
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
        
        public TestErrorCode TestErrorCode {
            get {
                return this.testErrorCodeField;
            }
            set {
                this.testErrorCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Inversion", IsNullable=false)]
        public Inversion[] Inversions {
            get {
                return this.inversionsField;
            }
            set {
                this.inversionsField = value;
            }
        }
        
        public int ClickRate {
            get {
                return this.clickRateField;
            }
            set {
                this.clickRateField = value;
            }
        }
        
        public ReflexResult ReflexResult {
            get {
                return this.reflexResultField;
            }
            set {
                this.reflexResultField = value;
            }
        }

        public bool AutoSequence {
            get {
                return this.autoSequenceField;
            }
            set {
                this.autoSequenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ReflexDecayData", IsNullable=false)]
        public ReflexDecayData[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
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
