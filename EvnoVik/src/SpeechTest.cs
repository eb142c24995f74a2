using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace EvnoVik
{
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public enum QuicksinSentenceType
    {
        Undefined = 0,
        Basic = 1,
        Hfe,
        HfeLp
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public enum SpeechTestType
    {
        UnKnown = 0,
        SRT = 1,
        SDT = 2,
        WRS = 3,
        SRS = 4,
        MCL = 5,
        UCL = 6,
        BKBSIN = 7,
        QUICKSIN = 8,
        SRT_QS = 9,
    }
}
