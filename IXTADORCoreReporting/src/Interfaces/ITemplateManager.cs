/*
 * Declares the service that stores report templates and their catalogue entries. Initialize takes
 * four collaborators whose types match the ReportConfiguration, ReportingConfiguration,
 * ReportObjectFactory and ComponentFactory properties. Templates and ITemplateInfo entries convert
 * both ways, and entry lists can be fetched whole or filtered by TemplateType. The other members
 * save, delete, copy and rename templates, set favorites and the default, check and build template
 * names, and reconcile template files with their catalogue entries.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;

namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
    public interface ITemplateManager
    {
        IReportConfiguration ReportConfiguration { get; set; }
        IReportingConfiguration ReportingConfiguration { get; }
        IObjectFactory ReportObjectFactory { get; }
        IComponentFactory ComponentFactory { get; }
        TemplateChangedEventManager TemplateEventManager { get; }
        ITemplateInfo DefaultTemplateInfo { get; }
        ITemplate DefaultTemplate { get; }
        ITemplate GetTemplateFromInfo(ITemplateInfo info);
        ITemplateInfo GetInfoFromTemplate(ITemplate template);

        IEnumerable<ITemplateInfo> GetTemplateInfoList();
        IEnumerable<ITemplateInfo> GetTemplateInfoList(TemplateType type);

        void Initialize(IReportConfiguration config, IReportingConfiguration reportingConfig, IObjectFactory reportObjects, IComponentFactory componentFactory);

        bool Save(ITemplate template);
        bool Save(ITemplate template, ITemplateInfo info);
        void Delete(ITemplateInfo info);
        /// <summary>
        /// Only the first entry is required; the second entry and the last-position flag default to
        /// null and false.
        /// </summary>
        void SetFavorite(ITemplateInfo info, ITemplateInfo info2 = null, bool isLastElementInFavoriteList = false);
        void SetDefault(ITemplateInfo info);
        void SetDefault(ITemplate template);

        ITemplateInfo CopyTemplate(ITemplate template, ITemplateInfo info, bool getUniqueName);
        bool UpdateName(ITemplateInfo info, string oldName);
        /// <summary>
        /// One overload checks the entry's own name against others; the other checks a supplied
        /// name for that entry.
        /// </summary>
        bool DuplicateNameExists(ITemplateInfo info);
        bool DuplicateNameExists(ITemplateInfo info, string name);
        bool TemplateNameExists(string name);
        bool TemplateNameExists(ITemplateInfo templateInfo, string templateName);

        bool SetNewTemplateName(ITemplate template, string name);

        string GetUniqueTemplateName(string templateName);
        bool IsValidTemplateName(string name);

        void ReconcileAllTemplates();
        /// <summary>
        /// Takes one template file and returns its catalogue entry, while ReconcileAllTemplates
        /// returns nothing.
        /// </summary>
        ITemplateInfo ReconcileTemplate(string templateFile);
    }
}
