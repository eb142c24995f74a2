/*
 * Maps a template info record to an XML element and back, and ties it to a file in the same folder
 * as the repository file. The file name is the template name plus ".xml", so a template named
 * Sales gets Sales.xml. Both conversion directions write that name into the RepositoryId
 * attribute.
 */
using System.IO;
using System.Xml.Linq;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Source.Data
{
    public class TemplateDirectoryEntry : TemplateInfo
    {
        private static string CreateUniqueFileName(string templateName) => templateName + ".xml";

        private const string ElementMoniker = "TemplateInfo";
        private const string RepositoryIdMoniker = "RepositoryId";
        private const string NameMoniker = "Name";
        private readonly string fullPath;
        
        public TemplateDirectoryEntry(string repositoryPath, ITemplateInfo info) : this(repositoryPath, CreateUniqueFileName(info.Name), info) { }
        
        public TemplateDirectoryEntry(string repositoryPath, string fileName, ITemplateInfo info) : base(info)
        {
            // If Path.GetDirectoryName returns null, the empty string is used instead, which
            // leaves the file name as a relative path.
            fullPath = Path.Combine(Path.GetDirectoryName(repositoryPath) ?? "", fileName);
        }
        
        public TemplateDirectoryEntry(string repositoryPath, string fileName)
        {
            fullPath = Path.Combine(Path.GetDirectoryName(repositoryPath) ?? "", fileName);
        }

        public XElement Convert()
        {
            var element = TemplateInfoXml.Convert(new XElement(ElementMoniker), this);
            var tfile = element.Attribute(NameMoniker)?.Value + ".xml";
            element.SetAttributeValue(RepositoryIdMoniker, tfile);
            return element;
        }

        public static TemplateDirectoryEntry Convert(string repositoryPath, XElement element)
        {
            // A missing Name attribute gives null, and null + ".xml" is just ".xml". The caller's
            // element is also changed here, before it is read into the new entry.
            var tfile = element.Attribute(NameMoniker)?.Value + ".xml";
            element.SetAttributeValue(RepositoryIdMoniker, tfile);
            return TemplateInfoXml.Convert(new TemplateDirectoryEntry(repositoryPath, tfile), element);
        }
    }
}
