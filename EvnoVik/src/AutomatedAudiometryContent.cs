using System;
using System.Xml;
using System.Xml.Serialization;

namespace EvnoVik
{
    /// <summary>
    /// Elements of the automated-audiometry (AudData 2.0) part of a session. The session keeps
    /// their content as read, so that it is written back unchanged; AudData2Converter reads the
    /// results from that XML.
    /// </summary>
    [Serializable]
    public abstract class AudData2Content
    {
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }

        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any { get; set; }
    }

    [Serializable]
    public class AudMeasurementConditions : AudData2Content
    {
    }

    [Serializable]
    public class AudTonePoint : AudData2Content
    {
    }

    [Serializable]
    public class UncomfortableLevel : AudData2Content
    {
    }

    [Serializable]
    public class MostComfortableLevel : AudData2Content
    {
    }

    [Serializable]
    public class SpeechDiscriminationAudiogram : AudData2Content
    {
    }

    [Serializable]
    public class SpeechReceptionThresholdAudiogram : AudData2Content
    {
    }

    [Serializable]
    public class AMTASResults : AudData2Content
    {
    }

    [Serializable]
    public class CustomData : AudData2Content
    {
    }
}
