/*
 * Plain settable holder for the template folder paths and template settings that the report
 * manager receives when thumbnails are generated.
 */
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorSuite.BradaRenApplication
{
    public class ThumbnailReportingConfiguration : IReportingConfiguration
    {
        public string TemplateRepositoryDirectoryPath { get; set; }
        public string LockedTemplateRepositoryPath { get; set; }
        public ITemplateSettings TemplateSettings { get; set; }
    }
}
