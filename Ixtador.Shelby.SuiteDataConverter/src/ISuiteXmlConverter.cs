using System.Xml.Linq;
using EvnoVik;

namespace SuiteDataConverter
{
    /// <summary>
    /// Contract for turning suite patient and session elements into Dorrivo objects.
    /// </summary>
    public interface ISuiteXmlConverter
    {
        Client BuildDorrivoClientObjects(XElement patientElm);
        string GetDorrivoXml();
        Client DorrivoClient { get; }
        AudSession ConvertSuiteSession(XElement suiteSessionElm);
    }
}
