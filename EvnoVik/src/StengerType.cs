using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace EvnoVik
{
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public enum StengerType
    {
        False = 0,
        Plus,
        Minus,
        Eighty,
        EightyOne
    }

}
