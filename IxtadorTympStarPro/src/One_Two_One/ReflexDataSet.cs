namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable = false)]
    public class ReflexDataSet {
        private ReflexDataGroup[] reflexDataGroupField;

        [System.Xml.Serialization.XmlElementAttribute("ReflexDataGroup")]
        public ReflexDataGroup[] ReflexDataGroup {
            get {
                return this.reflexDataGroupField;
            }
            set {
                this.reflexDataGroupField = value;
            }
        }
    }
}
