/*
 * Coordinates the reporting template workflow in a WPF application: a template browser window, a
 * template editor window, naming and saving templates through the template manager and a dialog
 * service, and starting asynchronous report rendering to view or print a template. The browser and
 * editor windows and their view models are created lazily on first use and are kept alive by
 * hiding them instead of closing them, so later calls reuse the same instances. Selection state
 * (the selected template and its info, plus a blank template for new work) is shared between the
 * two windows; replacing it through the properties disposes the previous object. The constructor
 * subscribes to the static rendering-completed event, which resets the viewing guard and disposes
 * templates collected for rendering, and Dispose removes that subscription.
 */
using ValbeLia.BrisaLor.Views;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Reports;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCoreReporting.Services;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorCoreReporting.Properties;
using Ixtador.Wpf.Services;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.BrisaLor.Services
{
    /// <summary>
    /// Holds at most one browser window and one editor window at a time, each in a single field,
    /// with their view models; callers go through ITemplateService, and Dispose must be called to
    /// detach from the static rendering event.
    /// </summary>
    public class TemplateService : ITemplateService, IDisposable
    {
        private IReportConfiguration configuration;

        private readonly ITemplateManager templateManager;

        private readonly ITemplateDialogService dialogService;

        private readonly IViewService viewService;

        private readonly IMessageBoxService messageBoxService;

        private readonly ITemplateSettings settings;

        /// <summary>
        /// Created by EditTemplate or NewTemplateFromTemplateManagerDialog when null; disposed and
        /// set back to null by EditorWindowClosed or DisposeTemplateEditorWindowAndViewModel.
        /// </summary>
        private TemplateEditorViewModel templateEditorVM;

        private TemplateEditorWindow templateEditorWindow;

        /// <summary>
        /// Usually replaced through SelectedTemplateInfo, which disposes the previous info;
        /// EditTemplate and DeleteTemplate write this field directly, so no disposal happens on
        /// those paths.
        /// </summary>
        private ITemplateInfo selectedTemplateInfo;

        /// <summary>
        /// The browser view, view model and window are built together on the first
        /// BrowseTemplatesFromPrimaryView call and reused afterwards.
        /// </summary>
        private TemplateBrowserView templateBrowserView;

        private TemplateBrowserViewModel templateBrowserViewModel;

        private Window templateBrowserWindow;

        /// <summary>
        /// Receives the ShowDialog result of the first, modal display of the browser window; later
        /// displays only change Visibility and leave it untouched.
        /// </summary>
        private bool? templateBrowserDialogResult;

        private ITemplate selectedTemplate;

        /// <summary>
        /// Replaced with a fresh Template on every NewTemplateFromTemplateManagerDialog call.
        /// </summary>
        private ITemplate blankTemplate;

        /// <summary>
        /// Filled from the template manager when the browser view model is first created; its items
        /// are disposed and the list emptied in TemplateBrowserWindow_Closed.
        /// </summary>
        private List<ITemplateInfo> templateInfoList;

        /// <summary>
        /// Guard for ViewTemplate: while true, further view requests are ignored.
        /// ReportRenderingCompleted clears it, as does a failure when starting the render.
        /// </summary>
        private bool isViewingReportInProgress;

        /// <summary>
        /// Templates loaded by OpenTemplate for printing or viewing; they are disposed all together
        /// when any rendering completes, or on Dispose.
        /// </summary>
        private readonly List<Template> renderedTemplates = new List<Template>();

        public TemplateService(ITemplateManager manager, ITemplateDialogService dialogService,
            ITemplateSettings settings, IViewService viewService)
        {
            configuration = ReportingFactory.Instance.Configuration;
            templateManager = manager;
            this.viewService = viewService;
            this.dialogService = dialogService;
            this.settings = settings;
            // The message box service starts without an owner; EditTemplate and
            // NewTemplateFromTemplateManagerDialog set it to the editor window once one exists.
            this.messageBoxService = new MessageBoxService();

            // intialize to null, so there will be new instances created as needed.
            templateEditorWindow = null;
            selectedTemplateInfo = null;
            templateBrowserView = null;
            templateBrowserViewModel = null;
            templateBrowserWindow = null;
            // Starts as an empty list, not null, so the AddRange in BrowseTemplatesFromPrimaryView
            // and the loop in TemplateBrowserWindow_Closed can run before anything is loaded.
            templateInfoList = new List<ITemplateInfo>();
            blankTemplate = null;

            isViewingReportInProgress = false;

            // The event is static, so it keeps a reference to this instance until Dispose
            // unsubscribes.
            CustomReportUtil.ReportRenderingCompleted += ReportRenderingCompleted;
        }

        public ITemplateManager TemplateManager
        {
            get { return this.templateManager; }
        }

        /// <summary>
        /// Null until the browser is first opened, and again after
        /// DisposeTemplateManagerWindowAndViewModel.
        /// </summary>
        public TemplateBrowserViewModel TemplateBrowser
        {
            get
            {
                return this.templateBrowserViewModel;
            }
        }

        public List<ITemplateInfo> TemplateInfoList
        {
            get { return this.templateInfoList; }
            set { this.templateInfoList = value; }
        }


        /// <summary>
        /// Reading returns null when there is no template manager.
        /// </summary>
        public ITemplateInfo DefaultTemplateInfo
        {
            get { return this.templateManager?.DefaultTemplateInfo; }
            // The assigned value is not used: setting marks the template currently selected in the
            // browser as the default, so the browser view model must already exist.
            set
            {
                this.templateBrowserViewModel.SetSelectedTemplateInfoAsDefault();
            }
        }


        public TemplateEditorViewModel TemplateEditorModel { get => this.templateEditorVM; set => this.templateEditorVM = value; }

        public ITemplateSettings TemplateSettings
        {
            get { return this.settings; }
        }

        /// <summary>
        /// Assigning a different template disposes the previous one if it is a Template; assigning
        /// the same object (Object.Equals true) keeps it alive. For example, setting A then B
        /// disposes A, while setting A twice disposes nothing.
        /// </summary>
        public ITemplate BlankTemplate
        {
            get { return this.blankTemplate; }
            set
            {
                Template oldT = this.blankTemplate as Template;
                Template newT = value as Template;
                this.blankTemplate = value;
                if (!Object.Equals(oldT, newT))
                {
                    oldT?.Dispose();
                }
            }
        }

        /// <summary>
        /// Same replace-and-dispose rule as BlankTemplate, applied to TemplateInfo instances.
        /// </summary>
        public ITemplateInfo SelectedTemplateInfo
        {
            get { return this.selectedTemplateInfo; }
            set
            {
                TemplateInfo oldT = this.selectedTemplateInfo as TemplateInfo;
                TemplateInfo newT = value as TemplateInfo;
                this.selectedTemplateInfo = value;
                if (!Object.Equals(oldT, newT))
                {
                    oldT?.Dispose();
                }
            }
        }

        /// <summary>
        /// Same replace-and-dispose rule as BlankTemplate; the previous selection must not be used
        /// by anyone else once it is replaced.
        /// </summary>
        public ITemplate SelectedTemplate
        {
            get { return this.selectedTemplate; }
            set
            {
                Template oldT = this.selectedTemplate as Template;
                Template newT = value as Template;
                this.selectedTemplate = value;
                if (!Object.Equals(oldT, newT))
                {
                    oldT?.Dispose();
                }
            }
        }

        public TemplateEditorWindow TemplateEditorWindow { get => this.templateEditorWindow; }

        /// <summary>
        /// Passed to the asynchronous renderer by ViewTemplate as the completion callback;
        /// OnCompletePrint plays the same role for PrintTemplate.
        /// </summary>
        public Action<ITemplate, string> OnCompleteView { get; set; }

        public Action<ITemplate, string> OnCompletePrint { get; set; }

        /// <summary>
        /// False when no editor view model exists, so it is safe to read before the editor is ever
        /// opened.
        /// </summary>
        public bool TemplateEditorOpen
        {
            get
            {
                return this.TemplateEditorModel != null && this.templateEditorVM.IsTemplateOpen;
            }
        }

        /// <summary>
        /// Disabled while either window is visible. A null window gives a null Visibility, which
        /// never equals Visible, so with no windows created the item is enabled.
        /// </summary>
        public bool EnableManageTemplateMenuItem
        {
            get
            {
                if (Object.Equals(this.templateBrowserWindow?.Visibility, Visibility.Visible)
                    || Object.Equals(this.templateEditorWindow?.Visibility, Visibility.Visible))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns false for a null template, or for an unnamed template when the user cancels the
        /// name dialog; NameTemplate can throw ConstraintException when the chosen name is
        /// rejected.
        /// </summary>
        public bool SaveTemplate(ITemplate template, bool isFromTemplateEditor = false)
        {
            if (template == null)
                return false;

            if (string.IsNullOrEmpty(template?.Name))
                if (!NameTemplate(template))
                    return false;

            var saved = this.templateManager.Save(template);
            if (saved)
            {
                // Only the editor path updates shared state. It needs the editor view model, and
                // the browser view model whenever the manager returns an info.
                if (isFromTemplateEditor)
                {
                    var info = this.templateManager.GetInfoFromTemplate(template);
                    if (info != null)
                    {
                        this.SelectedTemplate = template;
                        this.SelectedTemplateInfo = info;
                        //
                        // refresh the thumbnail and set the browser's selected template to the template
                        // that was saved.
                        //
                        foreach (var i in this.templateBrowserViewModel.Templates.ToList())
                        {
                            // Matches rows by EntityId alone; every matching row gets the fresh
                            // thumbnail, and the last match ends up as the browser selection.
                            if (Object.Equals(i.TemplateInfo.EntityId, info.EntityId))
                            {
                                i.TemplateInfo.Thumbnail = info.Thumbnail;
                                this.templateBrowserViewModel.SelectedTemplate = i;
                            }
                        }
                    }
                    this.templateEditorVM.SetDialogTitle(template.Name);
                    this.templateEditorVM.ResetIsChanged();
                }
            }
            return saved;
        }

        /// <summary>
        /// Truth table: a named template is saved directly; an unnamed one is saved only after the
        /// user supplies a name, and is not saved if the dialog is cancelled. The template must be
        /// non-null.
        /// </summary>
        public bool SaveTemplate(ITemplate template, ITemplateInfo templateInfo)
        {
            bool nameRequired = string.IsNullOrEmpty(template.Name);
            bool nameObtained = nameRequired ? NameTemplate(template) : false;
            bool saved = nameRequired && !nameObtained ? false : this.templateManager.Save(template, templateInfo);
            // The editor title and change flag are updated only when a name was just obtained and
            // the save succeeded, so the editor view model must exist in that case.
            if (nameRequired && saved)
            {
                this.templateEditorVM.SetDialogTitle(template.Name);
                this.templateEditorVM.ResetIsChanged();
            }
            return saved;
        }

        // known use of SaveTemplateAs
        //  1.) clicking the SaveAs command button (and caption) from the Template Editor.
        public bool SaveTemplateAs(ITemplate template)
        {
            // Returns true without doing anything when the user cancels the name dialog; false is
            // returned only when the manager fails to save the copy.
            if (GetTemplateNameFromUser(template.Name, out string name))
            {
                var origInfo = this.templateManager.GetInfoFromTemplate(template);
                bool origInfoIsNew = false;
                // A template the manager has no info for still needs an info for the name-exists
                // check, so a temporary TemplateInfo is created; it is disposed on both the throw
                // path and the continue path.
                if (origInfo == null)
                {
                    origInfoIsNew = true;
                    origInfo = new TemplateInfo();
                }
                if (this.templateManager.TemplateNameExists(origInfo, name))
                {
                    if (origInfoIsNew)
                    {
                        (origInfo as TemplateInfo).Dispose();
                    }
                    // A duplicate name aborts the whole operation with a ConstraintException
                    // carrying the name warning text; nothing has been saved at that point.
                    throw new ConstraintException(new Violation(Resources.TemplateNameWarningPhrase));
                }
                if (origInfoIsNew)
                {
                    (origInfo as TemplateInfo).Dispose();
                    origInfoIsNew = false;
                }
                // create a new template
                var newTemplate = new Template(template)
                {
                    Name = name,
                    Type = TemplateType.UserDefined,
                    Thumbnail = null
                };
                // Clears the change flag the copy may carry over from the source, so the new
                // template starts unchanged.
                newTemplate.ResetIsChanged();
                // and template info that references this template
                var newInfo = new TemplateInfo(newTemplate);
                // save the new template
                if (!this.templateManager.Save(newTemplate, newInfo))
                {
                    // failure to save result in the new info no longer being needed.
                    newInfo.Dispose();
                    newTemplate.Dispose();
                    return false;
                }

                // update the state from the editor, before updating the editor to show the new template
                this.SelectedTemplate = newTemplate;
                this.SelectedTemplateInfo = newInfo;
                this.templateEditorVM?.SetDialogTitle(newTemplate.Name);
            }
            return true;
        }

        /// <summary>
        /// Returns false when the user cancels. A rejected name throws instead of returning false,
        /// so callers see cancel and rejection differently.
        /// </summary>
        private bool NameTemplate(ITemplate template)
        {
            string name;
            bool result = false;
            if (this.GetTemplateNameFromUser(template.Name, out name))
            {
                // The name is trimmed before it is applied; for example " Sales " becomes "Sales".
                if (!templateManager.SetNewTemplateName(template, name.Trim()))
                    throw new ConstraintException(new Violation(Resources.TemplateNameWarningPhrase));

                result = true;
            }

            return result;
        }

        /// <summary>
        /// The parameters are not used; the method only shows the existing browser window again, so
        /// the window must already have been created by BrowseTemplatesFromPrimaryView.
        /// </summary>
        public void BrowseTemplatesFromTemplateEditor(bool browseAndEditMode, bool viewOnly, Window owner)
        {
            this.templateBrowserWindow.InvalidateVisual();
            this.templateBrowserWindow.Visibility = Visibility.Visible;
        }

        public void BrowseTemplatesFromTemplateManagementViewModel(bool browseAndEditMode, bool viewOnly, Window owner, bool isFromMainScreenPrintBrowse = false, bool isFromMainScreenFileBrowse = false)
        {
            BrowseTemplatesFromPrimaryView(browseAndEditMode, viewOnly, owner, isFromMainScreenPrintBrowse, isFromMainScreenFileBrowse);
        }

        public void BrowseTemplatesFromPrimaryView(bool browseAndEditMode, bool viewOnly, Window owner, bool isFromMainScreenPrintBrowse = false, bool isFromMainScreenFileBrowse = false)
        {
            // Ensure the owner window is set to main window if it was passed as null.
            if (owner is null)
                owner = Application.Current.MainWindow;

            // First call: build the view, view model and window, then show the window modally.
            // Later calls take the else branch and reuse the hidden window.
            if (templateBrowserWindow is null)
            {
                if (templateBrowserView is null)
                    templateBrowserView = new TemplateBrowserView();

                if (templateBrowserViewModel is null)
                {
                    if (templateManager != null)
                    {
                        // Appends the manager's current list; this runs only when a new browser
                        // view model is created.
                        templateInfoList.AddRange(templateManager.GetTemplateInfoList().ToList());
                    }

                    // Mode flags are passed here only at creation; for a reused window they are
                    // copied onto the existing view model in the else branch.
                    templateBrowserViewModel = new TemplateBrowserViewModel(
                        settings.TemplateBrowserSettings, this, browseAndEditMode, viewOnly, isFromMainScreenPrintBrowse, isFromMainScreenFileBrowse);

                    templateBrowserViewModel.PropertyChanged += TemplateBrowserViewModel_PropertyChanged;
                }

                templateBrowserView.DataContext = templateBrowserViewModel;

                // The title depends on the mode: the manager phrase for browse-and-edit, the
                // browse phrase otherwise.
                templateBrowserWindow = WindowBuilder.CreateWindow(browseAndEditMode ? Properties.Resources.TemplateManagerPhrase : Properties.Resources.BrowsePhrase,
                    templateBrowserView,
                    templateBrowserViewModel,
                    owner,
                    "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");

                templateBrowserWindow.ResizeMode = ResizeMode.CanResize;
                // The initial rendering from WindowBuilder.CreateWindow caps the window size,
                // so the size is set explicitly.
                //
                templateBrowserWindow.Height = browseAndEditMode ? 650 : 550;
                templateBrowserWindow.Width = 800;
                templateBrowserWindow.Closing += TemplateBrowserWindow_Closing;
                templateBrowserWindow.Closed += TemplateBrowserWindow_Closed;
                // ShowDialog blocks this call until the modal display ends.
                templateBrowserDialogResult = templateBrowserWindow.ShowDialog();

            }
            else
            {
                // The view model is reused, so its mode flags must be refreshed from this call's
                // arguments before the window is shown again.
                templateBrowserViewModel.ViewOnly = viewOnly;
                templateBrowserViewModel.BrowseAndEditMode = browseAndEditMode;
                templateBrowserViewModel.IsFromMainScreenPrintBrowse = isFromMainScreenPrintBrowse;
                templateBrowserViewModel.IsFromMainScreenFileBrowse = isFromMainScreenFileBrowse;

                templateBrowserWindow.InvalidateVisual();
                // Showing through Visibility does not go through ShowDialog, so reused displays
                // are not modal.
                templateBrowserWindow.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Reacts only to CompletionStatus changes: false hides the browser, and true with no
        /// selection in the browser starts a new template.
        /// </summary>
        void TemplateBrowserViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName.Equals("CompletionStatus"))
            {
                TemplateBrowserViewModel templateBrowserViewModel = sender as TemplateBrowserViewModel;
                if (templateBrowserViewModel != null)
                {
                    if (templateBrowserViewModel.CompletionStatus.Equals(false))
                    {
                        // Hide the browser's container window so that
                        // opening the dialog again later will occur.
                        this.templateBrowserWindow.Visibility = Visibility.Hidden;
                    }

                    if (templateBrowserViewModel.CompletionStatus.Equals(true)
                        && templateBrowserViewModel.SelectedTemplate == null)
                    {
                        // Queued on the current thread's dispatcher, so the editor for the new
                        // template opens after this property change notification has finished.
                        Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                        {
                            this.NewTemplateFromTemplateManagerDialog();
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Adopts the browser's selection and the last category, then hides the window and cancels
        /// the close, so the same window and view model can be shown again.
        /// </summary>
        private void TemplateBrowserWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Always hide this window so it stays available.
            if (sender is Window)
            {
                this.settings.TemplateBrowserSettings.LastBrowsedCategory = this.templateBrowserViewModel.Category;
                if (this.templateBrowserViewModel.SelectedTemplate != null)
                {
                    var origInfo = this.SelectedTemplateInfo as TemplateInfo;
                    var origTemplate = this.SelectedTemplate as Template;
                    // Takes the info from the browser row and loads the matching template from the
                    // manager; the original objects are disposed only when they were actually
                    // replaced.
                    this.SelectedTemplateInfo = this.templateBrowserViewModel.SelectedTemplate?.TemplateInfo;
                    this.SelectedTemplate = this.templateManager.GetTemplateFromInfo(this.SelectedTemplateInfo);
                    if (!Object.Equals(origInfo, this.SelectedTemplateInfo))
                    {
                        origInfo?.Dispose();
                    }
                    if (!Object.Equals(origTemplate, this.SelectedTemplate))
                    {
                        origTemplate?.Dispose();
                    }
                }
                this.templateBrowserWindow.Visibility = Visibility.Hidden;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Unsubscribes from the view model and disposes every TemplateInfo collected in
        /// TemplateInfoList, leaving the list empty.
        /// </summary>
        private void TemplateBrowserWindow_Closed(object sender, EventArgs e)
        {
            this.templateBrowserViewModel.PropertyChanged -= TemplateBrowserViewModel_PropertyChanged;

            templateBrowserWindow?.Close();
            // Clearing the field makes the next browse call build a new window.
            templateBrowserWindow = null;
            foreach (var item in this.TemplateInfoList)
            {
                (item as TemplateInfo)?.Dispose();
            }
            this.TemplateInfoList.Clear();
        }

        #region ITemplateService Members
        /// <summary>
        /// Opens the browser in browse-and-edit mode, which is not view-only.
        /// </summary>
        public void ManageTemplatesFromPrimaryView(Window owner)
        {
            BrowseTemplatesFromPrimaryView(true, false, owner);
        }

        public void NewTemplateFromTemplateManagerDialog()
        {
            // Replacing BlankTemplate disposes any blank template left from a previous call.
            this.BlankTemplate = new Template();

            bool createdTemplateEditor = false;
            if (this.templateEditorVM is null)
            {
                createdTemplateEditor = true;
                // A newly created editor view model gets no template and is flagged as new; the
                // last argument is passed as true here.
                this.templateEditorVM = new TemplateEditorViewModel(this, this.messageBoxService, null, true)
                {
                    IsNewTemplate = true
                };
            }

            // CreateEditorWindow also shows the window and resets the editor's change flag.
            if (this.templateEditorWindow is null)
                CreateEditorWindow();

            if (this.templateEditorWindow != null
                && this.templateEditorVM != null)
            {
                // If the template browser is open, hide it for the edit dialog to come up.
                if (this.templateBrowserWindow != null)
                {
                    // Records the browser's category and adopts its selection before hiding it;
                    // the selection goes through the setter, so an older info is disposed.
                    this.settings.TemplateBrowserSettings.LastBrowsedCategory = this.templateBrowserViewModel.Category;
                    if (this.templateBrowserViewModel.SelectedTemplate != null)
                    {
                        this.SelectedTemplateInfo = this.templateBrowserViewModel.SelectedTemplate?.TemplateInfo;
                    }
                    this.templateBrowserWindow.Visibility = Visibility.Hidden;
                }

                // A freshly created editor already holds a new template.
                if (false == createdTemplateEditor)
                {
                    this.templateEditorVM.NewTemplate();
                }

                EnsureWindowVisible();
            }

            // if the template editor has not been previously shown, the
            // message box service owner would be null. Setting it to the
            // window reference as it is not null.
            messageBoxService.Owner = this.templateEditorWindow;
        }

        /// <summary>
        /// Raised with no arguments after the browser has been hidden, for the main-screen
        /// file-browse mode only.
        /// </summary>
        public event Action TemplateSelectedForMainScreenFileBrowse;

        /// <summary>
        /// Requires the browser view model to exist. Does nothing when no template is selected in
        /// the browser.
        /// </summary>
        public void OpenTemplate()
        {
            if (templateBrowserViewModel.SelectedTemplate != null)
            {
                // Refresh the selected template's info from the browser's list.
                foreach (var i in this.templateBrowserViewModel.Templates.ToList())
                {
                    if (Object.Equals(i.TemplateInfo.EntityId, this.templateBrowserViewModel.SelectedTemplate.TemplateInfo.EntityId)
                        && Object.Equals(i.TemplateInfo.Name, this.templateBrowserViewModel.SelectedTemplate.TemplateInfo.Name))
                    {
                        this.templateBrowserViewModel.SelectedTemplate.TemplateInfo = i.TemplateInfo;
                        break;
                    }
                }
                // Edit mode loads the full template and opens it in the editor; the other modes
                // are tried in order: print, file browse, view-only.
                if (templateBrowserViewModel.BrowseAndEditMode)
                {
                    this.SelectedTemplateInfo = templateBrowserViewModel.SelectedTemplate.TemplateInfo;
                    this.SelectedTemplate = templateManager.GetTemplateFromInfo(templateBrowserViewModel.SelectedTemplate.TemplateInfo);
                    EditTemplate(true);
                }
                else
                {
                    ITemplate templateToView = null;
                    if (templateBrowserViewModel.IsFromMainScreenPrintBrowse)
                    {
                        // Continue with printing of the selected template from the main screen.
                        templateToView = this.templateManager.GetTemplateFromInfo(templateBrowserViewModel.SelectedTemplate.TemplateInfo);
                        this.PrintTemplate(templateToView);
                        // The print flag is cleared once it has been used, so a later browse
                        // without that flag is not treated as a print request.
                        this.templateBrowserViewModel.IsFromMainScreenPrintBrowse = false;
                        this.templateBrowserWindow.Visibility = Visibility.Hidden;
                    }
                    else if (templateBrowserViewModel.IsFromMainScreenFileBrowse)
                    {
                        this.templateBrowserWindow.Visibility = Visibility.Hidden;

                        this.TemplateSelectedForMainScreenFileBrowse?.Invoke();


                        this.templateBrowserViewModel.IsFromMainScreenFileBrowse = false;
                    }
                    else if (templateBrowserViewModel.ViewOnly)
                    {
                        // Continue with preview of the selected template from the main screen
                        templateToView = this.templateManager.GetTemplateFromInfo(templateBrowserViewModel.SelectedTemplate.TemplateInfo);
                        this.ViewTemplate(templateToView);
                        this.templateBrowserWindow.Visibility = Visibility.Hidden;
                    }

                    // The file-browse path and a browser with no mode flag set load no template,
                    // so nothing is kept for disposal.
                    if (templateToView is null)
                        return;

                    // Templates loaded here for printing or viewing are disposed in
                    // ReportRenderingCompleted, after the render started by this method has
                    // completed.
                    if (templateToView is Template renderedTemplate)
                        this.renderedTemplates.Add(renderedTemplate);
                }
            }
        }

        public void EditTemplate(bool promptForChanges = true)
        {
            // A new editor view model opens SelectedTemplate directly; an existing one opens
            // through its toolbar open command, prompting about unsaved changes when
            // promptForChanges is true.
            if (this.templateEditorVM == null)
            {
                this.templateEditorVM = new TemplateEditorViewModel(this, this.messageBoxService, this.SelectedTemplate, promptForChanges);
            }
            else
            {
                // open a new template or prompt
                this.templateEditorVM.OpenTemplateFromToolbarOpenCommand(promptForChanges);
            }
            if (this.templateEditorWindow == null)
                CreateEditorWindow();

            if (this.templateEditorWindow != null
                && this.templateEditorVM != null)
            {
                // If the template browser is open, hide it for the edit dialog to come up.
                if (this.templateBrowserWindow != null)
                {
                    this.settings.TemplateBrowserSettings.LastBrowsedCategory = this.templateBrowserViewModel.Category;
                    if (this.templateBrowserViewModel.SelectedTemplate != null)
                    {
                        // Written to the field directly, so unlike the setter the previous info is
                        // not disposed here.
                        this.selectedTemplateInfo = this.templateBrowserViewModel.SelectedTemplate?.TemplateInfo;
                    }
                    this.templateBrowserWindow.Visibility = Visibility.Hidden;
                }

                EnsureWindowVisible();
            }

            // if the template editor has not been previously shown, the
            // message box service owner would be null. Setting it to the
            // window reference as it is not null.
            messageBoxService.Owner = this.templateEditorWindow;
        }

        /// <summary>
        /// Callers must have created the editor view model first, since it is bound to the window
        /// and reset at the end.
        /// </summary>
        private void CreateEditorWindow()
        {
            if (this.templateEditorWindow is null)
            {
                this.templateEditorWindow = new TemplateEditorWindow();
            }

            // Manual startup location lets the restored Left and Top below decide where the window
            // appears.
            WindowBuilder.BuildWindow(this.templateEditorWindow, this.templateEditorVM, WindowStartupLocation.Manual, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");

            this.templateEditorWindow.Height = this.settings.TemplateEditorSettings.LastHeight;
            this.templateEditorWindow.Left = this.settings.TemplateEditorSettings.LastLeft;
            this.templateEditorWindow.Top = this.settings.TemplateEditorSettings.LastTop;
            this.templateEditorWindow.Width = this.settings.TemplateEditorSettings.LastWidth;
            // A saved Minimized state is restored as Normal so the editor does not reopen
            // minimized; Normal and Maximized are restored as saved.
            if (this.settings.TemplateEditorSettings.LastWindowState == WindowState.Minimized)
            {
                this.templateEditorWindow.WindowState = WindowState.Normal;
            }
            else
            {
                this.templateEditorWindow.WindowState = this.settings.TemplateEditorSettings.LastWindowState;
            }

            this.templateEditorWindow.Closing += OnEditorWindowClosing;
            this.templateEditorWindow.Closed += EditorWindowClosed;

            // Shown modelessly, unlike the first browser display.
            this.templateEditorWindow.Show();
            this.templateEditorVM.ResetIsChanged();
        }

        /// <summary>
        /// Always cancels the close so the window object survives; it is hidden only when the view
        /// model's Close returns false.
        /// </summary>
        private void OnEditorWindowClosing(object sender, CancelEventArgs e)
        {
            if (this.templateEditorVM.Close() == false)
                this.templateEditorWindow.Visibility = Visibility.Hidden;

            e.Cancel = true;
        }

        /// <summary>
        /// Saves the geometry to settings, with the double values truncated to int (for example
        /// 612.7 becomes 612), then unhooks the handlers and releases both the window and the view
        /// model. The view model must not be null here.
        /// </summary>
        public void EditorWindowClosed(object sender, EventArgs e)
        {
            if (this.templateEditorWindow != null)
            {
                this.settings.TemplateEditorSettings.LastHeight = (int)this.templateEditorWindow.Height;
                this.settings.TemplateEditorSettings.LastLeft = (int)this.templateEditorWindow.Left;
                this.settings.TemplateEditorSettings.LastTop = (int)this.templateEditorWindow.Top;
                this.settings.TemplateEditorSettings.LastWidth = (int)this.templateEditorWindow.Width;
                this.settings.TemplateEditorSettings.LastWindowState = this.templateEditorWindow.WindowState;

                templateEditorWindow.Closing -= OnEditorWindowClosing;
                templateEditorWindow.Closed -= EditorWindowClosed;

                this.templateEditorWindow.DataContext = null;
                this.templateEditorWindow = null;
            }

            this.templateEditorVM.Dispose();
            this.templateEditorVM = null;
        }

        /// <summary>
        /// Does the same teardown as EditorWindowClosed but can be called directly, without a
        /// window event.
        /// </summary>
        public void DisposeTemplateEditorWindowAndViewModel()
        {
            if (this.templateEditorWindow != null)
            {
                this.settings.TemplateEditorSettings.LastHeight = (int)this.templateEditorWindow.Height;
                this.settings.TemplateEditorSettings.LastLeft = (int)this.templateEditorWindow.Left;
                this.settings.TemplateEditorSettings.LastTop = (int)this.templateEditorWindow.Top;
                this.settings.TemplateEditorSettings.LastWidth = (int)this.templateEditorWindow.Width;
                this.settings.TemplateEditorSettings.LastWindowState = this.templateEditorWindow.WindowState;

                templateEditorWindow.Closing -= OnEditorWindowClosing;
                templateEditorWindow.Closed -= EditorWindowClosed;

                this.templateEditorWindow.DataContext = null;
                this.templateEditorWindow = null;
            }

            this.templateEditorVM.Dispose();
            this.templateEditorVM = null;
        }

        /// <summary>
        /// Drops the browser window and view model; the window is not closed here, and the next
        /// browse call rebuilds both and reloads the template info list.
        /// </summary>
        public void DisposeTemplateManagerWindowAndViewModel()
        {
            if (this.templateBrowserWindow != null)
            {
                this.templateBrowserWindow.Closing -= TemplateBrowserWindow_Closing;
                this.templateBrowserWindow.Closed -= TemplateBrowserWindow_Closed;

                this.templateBrowserWindow.DataContext = null;
                this.templateBrowserWindow = null;
            }

            this.templateBrowserViewModel?.Dispose();
            this.templateBrowserViewModel = null;
        }

        /// <summary>
        /// Returns the dialog's result; the name entered by the user comes back through the out
        /// parameter.
        /// </summary>
        public bool GetTemplateNameFromUser(string currentName, out string templateName)
        {
            return dialogService.ShowTemplateNameDialog(currentName, out templateName);
        }

        public void EditTemplateConfiguration(ITemplateConfiguration configuration)
        {
            dialogService.ShowTemplatePropertiesDialog(configuration);
        }

        /// <summary>
        /// Compares only EntityId with the template open in the editor; returns false when no
        /// editor view model exists or nothing is open.
        /// </summary>
        public bool IsTemplateOpen(ITemplateInfo info)
        {
            var openTemplate = this.templateEditorVM?.GetOpenTemplate();
            return openTemplate != null && openTemplate.EntityId == info.EntityId;
        }

        public void EnsureWindowVisible()
        {
            if (this.templateEditorWindow != null)
            {
                if (!this.Equals(this.templateEditorWindow.WindowState == WindowState.Normal))
                {
                    this.templateEditorWindow.WindowState = WindowState.Normal;
                }

                // Brings back an editor window hidden by OnEditorWindowClosing or by the browser
                // flow, without creating a new one.
                if (!Object.Equals(this.templateEditorWindow.Visibility, Visibility.Visible))
                {
                    this.templateEditorWindow.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// When the editor window exists it owns the message box, so the box is modal to the
        /// editor.
        /// </summary>
        public void ShowMessageBox(string message, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            if (this.templateEditorWindow != null)
                MessageBox.Show(this.templateEditorWindow, message, caption, button, image);
            else
                MessageBox.Show(message, caption, button, image);
        }

        /// <summary>
        /// After deleting, the selected info field is moved to the browser's current selection when
        /// their EntityIds differ; the row view model passed in is disposed at the end.
        /// </summary>
        public void DeleteTemplate(TemplateBrowseViewModel template)
        {
            templateManager.Delete(template.TemplateInfo);
            if (!Object.Equals(selectedTemplateInfo?.EntityId, templateBrowserViewModel?.SelectedTemplate?.TemplateInfo.EntityId))
            {
                selectedTemplateInfo = templateBrowserViewModel?.SelectedTemplate?.TemplateInfo;
            }

            template?.Dispose();
        }

        /// <summary>
        /// Ignores null templates and any request made while a view is still rendering; the wait
        /// cursor is set and the guard raised until ReportRenderingCompleted runs.
        /// </summary>
        public void ViewTemplate(ITemplate template)
        {
            if (template is null)
                return;

            if (isViewingReportInProgress)
                return;

            Mouse.SetCursor(Cursors.Wait);
            isViewingReportInProgress = true;

            try
            {
                CustomReportUtil.RenderCustomReportAsync(template, ReportingFactory.Instance.Configuration, OnCompleteView);
            }
            catch (Exception)
            {
                isViewingReportInProgress = false;
                Mouse.SetCursor(Cursors.None);
            }
        }

        /// <summary>
        /// Raised by the renderer for every completed render, printing included, so it disposes all
        /// templates collected so far, not only the one just rendered.
        /// </summary>
        private void ReportRenderingCompleted()
        {
            isViewingReportInProgress = false;
            Mouse.SetCursor(Cursors.None);
            DisposeRenderedTemplates();
        }

        private void DisposeRenderedTemplates()
        {
            foreach (var rendered in this.renderedTemplates)
            {
                rendered.Dispose();
            }
            this.renderedTemplates.Clear();
        }

        /// <summary>
        /// Unlike ViewTemplate there is no in-progress guard and no cursor change; each call starts
        /// its own render.
        /// </summary>
        public void PrintTemplate(ITemplate template)
        {
            if (template is null)
                return;

            CustomReportUtil.RenderCustomReportAsync(template, ReportingFactory.Instance.Configuration, OnCompletePrint);
        }


        /// <summary>
        /// Prints the manager's default template; a null default does nothing.
        /// </summary>
        public void PrintDefaultTemplate()
        {
            this.PrintTemplate(this.TemplateManager.DefaultTemplate);
        }

        /// <summary>
        /// Listeners are registered as weak event listeners with the manager's event manager.
        /// </summary>
        public void SubscribeForTemplateManagementEvent(IWeakEventListener listener)
        {
            templateManager.TemplateEventManager.AddListener(listener);
        }

        public void UnsubscribeTemplateManagementEvent(IWeakEventListener listener)
        {
            templateManager.TemplateEventManager.RemoveListener(listener);
        }

        /// <summary>
        /// Copies the favorite flag onto every browser row with the same EntityId and Name, and
        /// onto the browser's selected row when that row matches, then stores the change through
        /// the manager.
        /// </summary>
        public void SetFavorite(ITemplateInfo template)
        {
            // The loop stops at the first row that is also the selected one; the browser must have
            // a selected template whenever a row matches.
            foreach (var i in this.templateBrowserViewModel.Templates.ToList())
            {
                if (Object.Equals(i.TemplateInfo.EntityId, template.EntityId)
                    && Object.Equals(i.TemplateInfo.Name, template.Name))
                {
                    // Reset the converted models first and also the selected
                    // template's converted model if that entity is the one being marked.
                    i.TemplateInfo.IsFavorite = template.IsFavorite;
                    i.IsFavorite = template.IsFavorite;

                    if (Object.Equals(i.TemplateInfo.EntityId, this.templateBrowserViewModel.SelectedTemplate.TemplateInfo.EntityId)
                        && Object.Equals(i.TemplateInfo.Name, this.templateBrowserViewModel.SelectedTemplate.TemplateInfo.Name))
                    {
                        this.templateBrowserViewModel.SelectedTemplate.TemplateInfo.IsFavorite = template.IsFavorite;
                        this.templateBrowserViewModel.SelectedTemplate.IsFavorite = template.IsFavorite;
                        break;
                    }
                }
            }
            // The call to resetFavoriteComponent is being passed a false because
            // if a template is pinned that's part of the currently selected category, it is being
            // showned selected so calling reset causes undesireable affect of removing
            // the template node once the pinned status is confirmed by the user.
            this.templateManager.SetFavorite(template, null, false);
        }

        /// <summary>
        /// Thin pass-throughs to the template manager, exposed on the service.
        /// </summary>
        public ITemplateInfo GetInfoFromTemplate(ITemplate template)
        {
            return this.templateManager.GetInfoFromTemplate(template);
        }

        public ITemplate GetTemplateFromInfo(ITemplateInfo info)
        {
            return this.templateManager.GetTemplateFromInfo(info);
        }

        public IEnumerable<ITemplateInfo> GetTemplateInfoList()
        {
            return this.templateManager.GetTemplateInfoList();
        }

        public IEnumerable<ITemplateInfo> GetTemplateInfoList(TemplateType type)
        {
            return this.templateManager.GetTemplateInfoList(type);
        }

        #endregion ITemplateService Members

        #region IDisposable Members
        /// <summary>
        /// Detaches from the static rendering event and disposes templates still waiting for a
        /// render to complete; the windows and their view models are not disposed here.
        /// </summary>
        public void Dispose()
        {
            //  NOTE: configuration is associated with the static ReportingFactory member's management.
            //        Do not dispose of the Instance's CustomConfiguration instance.

            CustomReportUtil.ReportRenderingCompleted -= ReportRenderingCompleted;
            DisposeRenderedTemplates();
        } 
        #endregion IDisposable Members
    }
}
