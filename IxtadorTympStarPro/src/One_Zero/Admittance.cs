namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
    public enum Admittance {
        
        /// <remarks/>
        Y,
        
        /// <remarks/>
        B,
        
        /// <remarks/>
        G,
        
        /// <remarks/>
        BG,
    }
}
