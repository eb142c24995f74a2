/*
 * Holds the repository paths that TemplateToolUtil sets; it leaves TemplateSettings unset and
 * passes template settings to Initialize separately.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorSuite.BradaRenApplication
{
    public class TemplateToolReportingConfiguration : IReportingConfiguration
    {   
        public string TemplateRepositoryDirectoryPath { get; set; }
        public string LockedTemplateRepositoryPath { get; set; }
        public ITemplateSettings TemplateSettings { get; set; }
    }
}
