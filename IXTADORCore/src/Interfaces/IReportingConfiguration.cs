/*
 * Template repository paths for reporting, plus the template settings, which can be replaced.
 */
namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface IReportingConfiguration
    {
        string TemplateRepositoryDirectoryPath { get; }
        string LockedTemplateRepositoryPath { get; }
        ITemplateSettings TemplateSettings { get; set; }
    }
}
