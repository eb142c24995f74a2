/*
 * Declares the template service used from windows and views. It exposes the ITemplateManager, the
 * default, selected and blank templates and a list of catalogue entries, and repeats the manager's
 * info and list lookups with the same signatures. Browsing is split by where it starts: the
 * primary view, the template editor or the template management view model, each taking an owner
 * Window. Other members edit, view, open, save, delete and print templates. View and print
 * completion callbacks receive a template and a string, and listeners subscribe to template
 * management events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.IxtadorCoreReporting.Services
{
    public interface ITemplateService
    {
        ITemplateManager TemplateManager { get; }
        bool TemplateEditorOpen { get; }
        bool EnableManageTemplateMenuItem { get; }
        ITemplateInfo DefaultTemplateInfo { get; set; }
        ITemplateInfo SelectedTemplateInfo { get; set; }
        ITemplate SelectedTemplate { get; set; }
        List<ITemplateInfo> TemplateInfoList { get; set; }
        ITemplate BlankTemplate { get; set; }
        TemplateBrowserViewModel TemplateBrowser { get; }
        Action<ITemplate, string> OnCompleteView { get; set; }
        Action<ITemplate, string> OnCompletePrint { get; set; }
        event Action TemplateSelectedForMainScreenFileBrowse;

        ITemplate GetTemplateFromInfo(ITemplateInfo info);
        ITemplateInfo GetInfoFromTemplate(ITemplate template);
        /// <summary>
        /// Takes only an entry, unlike ITemplateManager.SetFavorite, which also accepts a second
        /// entry and a list position flag.
        /// </summary>
        void SetFavorite(ITemplateInfo info);

        IEnumerable<ITemplateInfo> GetTemplateInfoList();
        IEnumerable<ITemplateInfo> GetTemplateInfoList(TemplateType type);

        void ManageTemplatesFromPrimaryView(Window owner);

        /// <summary>
        /// The two trailing flags default to false, so callers name a main-screen print or file
        /// browse only when it applies.
        /// </summary>
        void BrowseTemplatesFromPrimaryView(bool browseAndEditMode,
            bool viewOnly,
            Window owner,
            bool isFromMainScreenPrintBrowse = false,
            bool isFromMainScreenFileBrowse = false);

        void BrowseTemplatesFromTemplateEditor(bool browseAndEditMode,
            bool viewOnly,
            Window owner);

        void BrowseTemplatesFromTemplateManagementViewModel(bool browseAndEditMode,
            bool viewOnly,
            Window owner,
            bool isFromMainScreenPrintBrowse = false,
            bool isFromMainScreenFileBrowse = false);

        void EditTemplateConfiguration(ITemplateConfiguration configuration);

        void EditTemplate(bool promptForChanges);
        void ViewTemplate(ITemplate template);

        void OpenTemplate();

        /// <summary>
        /// One overload flags a call from the template editor; the other saves with a given
        /// catalogue entry, like the manager's two Save overloads.
        /// </summary>
        bool SaveTemplate(ITemplate template, bool isFromTemplateEditor = false);
        bool SaveTemplate(ITemplate template, ITemplateInfo templateInfo);

        bool SaveTemplateAs(ITemplate template);

        /// <summary>
        /// Deletion takes a browse view model item instead of an ITemplateInfo.
        /// </summary>
        void DeleteTemplate(TemplateBrowseViewModel template);

        void PrintTemplate(ITemplate template);
        void PrintDefaultTemplate();

        bool IsTemplateOpen(ITemplateInfo info);

        void EnsureWindowVisible();

        void ShowMessageBox(string message,
            string caption = "",
            MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage image = MessageBoxImage.None);

        /// <summary>
        /// Subscribers are IWeakEventListener instances, the WPF weak event pattern.
        /// </summary>
        void SubscribeForTemplateManagementEvent(IWeakEventListener listener);
        void UnsubscribeTemplateManagementEvent(IWeakEventListener listener);
    }
}
