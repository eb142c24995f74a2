/*
 * Names the XML elements used for exported data, exported templates, template infos, the template
 * repository and template names. ElementTemplateInfo matches the element name that TemplateInfoXml
 * writes.
 */
namespace ValbeLia.IxtadorCoreReporting.Data
{
    public class TemplateXmlMonikers
    {
        public const string ElementExportedData = "ExportedData";
        public const string ElementExportedTemplate = "ExportedTemplate";
        public const string ElementExportedTemplates = "ExportedTemplates";

        public const string ElementTemplate = "Template";
        public const string ElementTemplateInfo = "TemplateInfo";
        public const string ElementTemplateRepository = "TemplateRepository";
        public const string ElementTemplateName = "Name";
    }
}
