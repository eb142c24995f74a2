/*
 * Holds the list of report templates for the main screen and routes the screen's View, Save and
 * Print report commands to whichever template is marked default. The constructor loads one view
 * model per template plus a trailing browse entry, and subscribes to template-management weak
 * events and the report manager's completion event; Dispose undoes those subscriptions. Template
 * additions, removals and updates arrive through ReceiveWeakEvent and are mirrored into the
 * filtered collection, keeping at most one ordinary template flagged default when an update sets
 * one. Save names come from static helpers that combine configuration, patient and session data
 * with a save dialog whose last directory is kept in a static field shared by all instances.
 */
#region Usings

using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Reports.Model;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;

#endregion

namespace ValbeLia.IxtadorSuite.Screens.MainScreen {
    /// <summary>
    /// Also acts as a weak event listener so the template service can deliver template changes
    /// without holding this view model alive.
    /// </summary>
    public class TemplateManagementViewModel : ViewModel, IWeakEventListener {
        #region private members

        /// <summary>
        /// Owner type used when creating the routed commands and registering their class bindings.
        /// </summary>
        private static readonly Type ClassType;
        public static readonly RoutedUICommand ViewReportCommand;
        public static readonly RoutedUICommand SaveReportCommand;
        public static readonly RoutedUICommand PrintReportCommand;

        /// <summary>
        /// Stays null when no report manager was supplied, so code reached outside the command
        /// handlers must tolerate null here.
        /// </summary>
        private FilteredObservableCollection<IReportTemplateViewModel> templateViews;
        private readonly IReportManagerPlugin reportManager;

        /// <summary>
        /// Records the last action started through this screen so OnReportCompleted can pick the
        /// matching notification; it is reset to None after every completion.
        /// </summary>
        private ReportActionTypes reportActionType;

        private const char PipeCharacter = '|';
        private const char ExtensionSeparator = '.';
        private const char InvalidCharReplacement = '-';
        private const string DefaultFileName = "Report";
        /// <summary>
        /// Static, so the last save directory is shared by every instance for the life of the
        /// process; empty means none has been chosen yet.
        /// </summary>
        private static string mruDirectory = string.Empty;

        #endregion

        #region constructors

        /// <summary>
        /// Runs once per type, so all instances share the same three command objects.
        /// </summary>
        static TemplateManagementViewModel() {
            ClassType = typeof(TemplateManagementViewModel);
            ViewReportCommand = GuiUtil.CreateRoutedUICommand(ClassType,
                "View-Report");
            SaveReportCommand = GuiUtil.CreateRoutedUICommand(ClassType,
                "Save-Report");
            PrintReportCommand = GuiUtil.CreateRoutedUICommand(ClassType,
                "Print-Report");
        }

        public TemplateManagementViewModel(IReportManagerPlugin reportManager) {
            RegisterClassCommandBinding(ClassType, ViewReportCommand,
                ViewReportExecuted, ViewReportCanExecute);
            RegisterClassCommandBinding(ClassType, SaveReportCommand,
                SaveReportExecuted, SaveReportCanExecute);
            RegisterClassCommandBinding(ClassType, PrintReportCommand,
                PrintReportExecuted, PrintReportCanExecute);

            // Assigned before subscribing and loading, because LoadTemplates and the event
            // handlers read this field.
            this.reportManager = reportManager;
            // Without a report manager, no templates are loaded and the list stays null; Dispose
            // allows for this.
            if (reportManager != null) {
                reportManager.TemplateService.SubscribeForTemplateManagementEvent(this);
                reportManager.ReportCompleted += OnReportCompleted;
                LoadTemplates();
            }
        }

        /// <summary>
        /// Builds the collection from the manager's template list, subscribing to each template
        /// view model so a property change refreshes its filtered position.
        /// </summary>
        private void LoadTemplates() {
            if (reportManager == null) {
                return;
            }
            templateViews = new FilteredObservableCollection<IReportTemplateViewModel>(
                reportManager.TemplateManager.GetTemplateInfoList().Select(
                    (current) =>
                        {
                            ReportTemplateViewModel templateViewModel = new ReportTemplateViewModel(current, reportManager);
                            templateViewModel.PropertyChanged += ReportTemplateViewModelOnPropertyChanged;
                            return templateViewModel;
                        }));
            // The browse entry is appended after all templates and is not subscribed to
            // PropertyChanged, so it never triggers a filter refresh.
            templateViews.Add(new BrowseReportTemplateViewModel(reportManager));
        }

        #endregion

        #region properties

        public ObservableCollection<IReportTemplateViewModel> TemplateViews {
            get { return templateViews; }
        }

        #endregion

        #region event handlers

        private void ReportTemplateViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            // A Replace refresh lets the collection re-evaluate the filter for just the changed
            // item, such as one whose IsDefault flag flipped.
            templateViews.RefreshFilter(sender as IReportTemplateViewModel, NotifyCollectionChangedAction.Replace);    
        }

        /// <summary>
        /// The argument is treated as the completed report's path; a null value shows nothing but
        /// still clears the recorded action.
        /// </summary>
        private void OnReportCompleted(string obj) {
            if (obj != null) {
                if (reportActionType == ReportActionTypes.Print) {
                    WhisperUtil.ShowWhisper(Resources.ReportPrintedPhrase, 2.5);
                } else if (reportActionType == ReportActionTypes.Save) {
                    // The whisper shows the saving phrase with the report path on a second line
                    // for 2.5 seconds.
                    WhisperUtil.ShowWhisper($"{Resources.ReportSavingPhrase}\n{obj}", 2.5);
                }
            }
            reportActionType = ReportActionTypes.None;
        }

        #endregion

        #region command methods
    
        #region ViewReportCommand

        private void ViewReportCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Every command is enabled only when a report manager exists, which keeps the Executed
            // handlers from running against the null template list through command routing.
            e.CanExecute = reportManager != null;
        }

        private void ViewReportExecuted(object sender, ExecutedRoutedEventArgs e) {
            // The first template whose IsDefault is set handles the command; with none, the user
            // is told a default template is missing.
            var template = templateViews.FirstOrDefault(t => t.IsDefault);
            if (template == null) {
                ShowMissingDefaultMessage();
                return;
            }
            if (template.ViewReportCommand.CanExecute(null)) {
                template.ViewReportCommand.Execute(null);
                // The action is recorded only after the view command was actually executed.
                reportActionType = ReportActionTypes.View;
            }
        }

        #endregion

        #region PrintReportCommand

        private void PrintReportCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = reportManager != null;
        }

        private void PrintReportExecuted(object sender, ExecutedRoutedEventArgs e) {
            // Same default-template lookup as the view command.
            var template = templateViews.FirstOrDefault(t => t.IsDefault);
            if (template == null) {
                ShowMissingDefaultMessage();
                return;
            }
            if (template.ViewReportCommand.CanExecute(null)) {
                template.PrintReportCommand.Execute(null);
            }
        }

        #endregion

        #region SaveReportCommand

        private void SaveReportCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = reportManager != null;
        }

        private void SaveReportExecuted(object sender, ExecutedRoutedEventArgs e) {
            // Same default-template lookup as the view command.
            var template = templateViews.FirstOrDefault(t => t.IsDefault);
            if (template == null) {
                ShowMissingDefaultMessage();
                return;
            }
            if (template.ViewReportCommand.CanExecute(null)) {
                // A null name means the user cancelled the dialog or the folder option is
                // unhandled, and then nothing is saved.
                string saveReportName = CreateReportName();
                if (saveReportName != null) {
                    template.SaveReportCommand.Execute(saveReportName);
                }
            }
        }

        #endregion

        #region Common Save

        /// <summary>
        /// Provides a file name to be used following the save most recently used directory, or the report path specified in settings.
        /// </summary>
        /// <returns>The file name, or null if no file name was chosen or the folder option is not handled.</returns>
        public static string CreateReportName() {
            string reportFileName = null;

            // Browse mode always asks the user for a location through the save dialog.
            if (IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.ReportConfiguration.ReportDefaultFolderOption.Equals(ReportFolderOptions.Browse)) {
                // no need to worry about actual existing path, the dialog browser will take care of this
                reportFileName = GetFileNameFromFileDialogService();

                // Any file already at the chosen path is deleted before the name is returned, so
                // the report can be written under that name.
                if (File.Exists(reportFileName)) {
                    File.Delete(reportFileName);
                }
                return reportFileName;
            }
            // Defined mode builds the path from the configured folder and the generated name,
            // asking the user only when that file already exists.
            if (IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.ReportConfiguration.ReportDefaultFolderOption.Equals(ReportFolderOptions.Defined)) {
                var lastFolderPath = IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.ReportConfiguration.ReportPath;
                if (!Directory.Exists(lastFolderPath)) {
                    // defined path does not exist, so default to the Desktop folder. Dialog browser will allow alternative path.
                    lastFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }

                var reportPath = GetFileNameFromReportConfiguration();
                var fullReportPath = Path.Combine(lastFolderPath, reportPath);

                // When a file of that name is already there, the dialog opens on the same folder
                // and name so the user can confirm overwriting or pick another name.
                if (File.Exists(fullReportPath)) {
                    reportFileName = GetFileNameFromFileDialogService(true, lastFolderPath, reportPath);
                    // Only when the user kept exactly the proposed path is the old file deleted; a
                    // different choice is returned untouched.
                    if (Equals(reportFileName, fullReportPath)) {
                        File.Delete(fullReportPath);
                    }
                    return reportFileName;
                }
                // No conflict, so the generated path is used without any dialog.
                return fullReportPath;
            }
            return null; // ReportFolderOptions.Browse has already been properly excluded, so we'll not create any path.
        }

        /// <summary>
        /// Returns the chosen full path when the dialog is confirmed and null otherwise; the
        /// optional parameters let a caller preset the folder and file name.
        /// </summary>
        private static string GetFileNameFromFileDialogService(bool usePredefinedReportFilePath = false, string validReportPath = null, string predefinedReportFileName = null) {
            // Defaults come from configuration: the generated name, a filter listing every report
            // format, and the configured format preselected.
            var saveFileDialog = new SaveFileDialogService {
                FileName = GetFileNameFromReportConfiguration(),
                Filter = GetFileExtensionFilter(),
                DefaultExt = IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.ReportConfiguration.ReportFileFormat.Key,

                // get the most recently selected file type
                FilterIndex = GetFilterIndex(GetFileExtensionFilter()),


                // get the most recently used directory, or default to the user's documents folder
                InitialDirectory = mruDirectory.Equals(string.Empty) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : mruDirectory,
            };
            if (usePredefinedReportFilePath) {
                if (!string.IsNullOrEmpty(validReportPath)) {
                    saveFileDialog.InitialDirectory = validReportPath;
                }
                if (!string.IsNullOrEmpty(validReportPath)) {
                    saveFileDialog.FileName = predefinedReportFileName;
                }
            }
            var result = saveFileDialog.ShowDialog();
            var file = saveFileDialog.FileName;

            // remember the most recently used directory
            mruDirectory = Path.GetDirectoryName(file);

            return result ? file : null;
        }

        /// <summary>
        /// Produces the configured name plus the format extension, falling back to Report when the
        /// configured parts produce nothing, as in Report followed by a dot and the format key.
        /// </summary>
        private static string GetFileNameFromReportConfiguration() {
            var reportConfig = IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.ReportConfiguration;
            var builder = new System.Text.StringBuilder();

            // The delimiter's Moniker is the text placed between configured name parts.
            string reportFileNameDelimiter = reportConfig.ReportFileNameDelimiter.Moniker;
            builder.Append(GetConfiguredFileName(reportFileNameDelimiter));
            if (builder.Length == 0) {
                builder.Append(DefaultFileName);
            }
            builder.Append(ExtensionSeparator);
            builder.Append(reportConfig.ReportFileFormat.Key);
            return builder.ToString();
        }

        /// <summary>
        /// Walks the configured options in order and appends each value that is available followed
        /// by the delimiter; options whose data is missing are skipped without leaving an empty
        /// slot.
        /// </summary>
        private static string GetConfiguredFileName(string delimiter) {
            var builder = new System.Text.StringBuilder();
            var reportingFactory = ReportingFactory.Instance;
            var patient = reportingFactory.DataProvider.Patient;
            var session = reportingFactory.DataProvider.Session;

            var fileNameDescriptions = IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.ReportConfiguration.ReportFileNameFormat;

            // For example, options LastName then SessionDate with delimiter _ and no session give
            // the last name plus _, and the trailing _ is stripped afterwards.
            foreach (ReportFileNameOptions option in fileNameDescriptions) {
                object value = null;
                if (option.Equals(ReportFileNameOptions.FirstName) && !string.IsNullOrEmpty(patient.FirstName)) {
                    value = patient.FirstName;
                } else if (option.Equals(ReportFileNameOptions.LastName) && !string.IsNullOrEmpty(patient.LastName)) {
                    value = patient.LastName;
                } else if (option.Equals(ReportFileNameOptions.PatientID) && patient.Identifier != null) {
                    value = patient.Identifier;
                } else if (option.Equals(ReportFileNameOptions.SessionDate) && session != null) {
                    // Session date and time use the fixed forms yyyyMMdd and HHmm so names sort
                    // chronologically and contain no separators.
                    value = session.CreationDate.ToString("yyyyMMdd");
                } else if (option.Equals(ReportFileNameOptions.SessionTime) && session != null) {
                    value = session.CreationDate.ToString("HHmm");
                } else if (option.Equals(ReportFileNameOptions.Birthdate)) {
                    // Birthdate has no availability check, unlike the other options.
                    value = patient.Birthdate.ToString("yyyyMMdd");
                }

                if (value != null ) {
                    builder.Append(value);
                    builder.Append(delimiter);
                }
            }

            // Strips the trailing delimiter and replaces characters not allowed in file names.
            RefineConfiguredFileName(delimiter, builder);

            return builder.ToString();
        }

        private static void RefineConfiguredFileName(string delimiter, System.Text.StringBuilder nameBuilder) {
            // Removes one delimiter's length from the end, which is the delimiter appended after
            // the last value; an empty builder is left alone.
            if (nameBuilder.Length >= delimiter.Length) {
                nameBuilder.Remove(nameBuilder.Length - delimiter.Length, delimiter.Length);
            }
            // Each invalid character becomes a hyphen, including any inside patient data or the
            // delimiter itself.
            foreach (var character in Path.GetInvalidFileNameChars()) {
                nameBuilder.Replace(character, InvalidCharReplacement);
            }
        }

        /// <summary>
        /// Builds a dialog filter with a label and pattern pair per format, such as
        /// (.A)|*.A|(.B)|*.B for keys A and B; the final trailing pipe is trimmed.
        /// </summary>
        private static string GetFileExtensionFilter() {
            return Enumeration<ReportFileFormats>.Values.Aggregate(
                "", (current, item) => current + string.Format("(.{0})|*.{0}|", item.Key)).TrimEnd(PipeCharacter);
        }

        /// <summary>
        /// Used to save in the previously selected/default file format type.
        /// </summary>
        /// <returns>index (1-based) of the filter based on configurated setting.</returns>
        private static int GetFilterIndex(string filter) {
            // Splitting on the pipe yields alternating label and pattern entries, so each format
            // occupies two slots.
            var filters = filter.Split(PipeCharacter).ToList();

            var reportExtensionTypeIndexSubset = filters.SkipWhile(s => !s.Contains(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.ReportConfiguration.ReportFileFormat.Key)); // just to ensure, do not use SingleOrDefault
            // Halving the index of the first entry containing the key gives the pair number, and
            // adding one makes it 1-based; with keys A and B, configured key B first appears at
            // index 2, giving 2 / 2 + 1 = 2.
            return ((filters.IndexOf(reportExtensionTypeIndexSubset.First())) / 2) + 1;
        }

        #endregion

        #endregion

        #region IWeakEventListener Implementation

        /// <summary>
        /// Handles events from the centralized template management.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
            // Returning false tells the weak event infrastructure that this listener did not
            // handle events from other managers.
            if (managerType != typeof (TemplateChangedEventManager)) {
                return false; // unsuccessfully processed weak event
            }

            // Other argument types are accepted as handled but ignored.
            var eventArgs = e as TemplateEventArgs;
            if (eventArgs == null) {
                return true; // successfully processed weak event
            }

            IReportTemplateViewModel currentReportTemplateViewModel;
            // New templates get a view model wired to the same filter refresh as those loaded at
            // startup.
            if (eventArgs.Action == CollectionChangeAction.Add) {
                currentReportTemplateViewModel = new ReportTemplateViewModel(eventArgs.TemplateInfo, reportManager);
                currentReportTemplateViewModel.PropertyChanged += ReportTemplateViewModelOnPropertyChanged;
                templateViews.Add(currentReportTemplateViewModel);
            }
            else {
                // Matches by entity id; the browse entry's null TemplateInfo is skipped through
                // the null-conditional access.
                currentReportTemplateViewModel = templateViews.FirstOrDefault(item => {
                    var itemId = eventArgs.TemplateInfo.EntityId;
                    return itemId.Equals(item.TemplateInfo?.EntityId);
                });

                // An unknown template is ignored but still reported as handled.
                if (currentReportTemplateViewModel == null) {
                    return true;
                }

                if (eventArgs.Action == CollectionChangeAction.Remove) {
                    // Detaching before removal lets the removed view model raise no further
                    // refreshes here.
                    currentReportTemplateViewModel.PropertyChanged -= ReportTemplateViewModelOnPropertyChanged;
                    templateViews.Remove(currentReportTemplateViewModel);
                }
                else {
                    var info = eventArgs.TemplateInfo;
                    // When the updated template becomes default, any other ordinary template still
                    // flagged default is cleared so only one remains default.
                    if (info.IsDefault) {
                        var existingDefault = templateViews.FirstOrDefault(item => (item.GetType() == typeof (ReportTemplateViewModel)) && (item.TemplateInfo.EntityId != info.EntityId) && (item.IsDefault));
                        if (existingDefault != null) {
                            existingDefault.TemplateInfo.IsDefault = false;
                        }
                    }
                    ((ReportTemplateViewModel) currentReportTemplateViewModel).Update(
                        eventArgs.TemplateInfo);
                }
            }

            return true; // successfully processed weak event
        }
        /// <summary>
        /// Shown by every report command when no template is marked default.
        /// </summary>
        public void ShowMissingDefaultMessage() {
            MessageBox.Show(Resources.MissingDefaultTemplateMessage, Resources.MissingDefaultTemplateTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Detaches from the report manager first so no template or completion events arrive during
        /// teardown.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            if (reportManager != null) {
                reportManager.TemplateService.UnsubscribeTemplateManagementEvent(this);
                reportManager.ReportCompleted -= OnReportCompleted;
            }
            // unsubscribe to events on Template property change
            foreach (var template in templateViews?.ToList() ?? new List<IReportTemplateViewModel>()) {
                var viewModel = template as ReportTemplateViewModel;
                if (viewModel != null) {
                    viewModel.PropertyChanged -= ReportTemplateViewModelOnPropertyChanged;
                    viewModel.Dispose();
                } else {
                    var browseViewModel = template as BrowseReportTemplateViewModel;
                    browseViewModel?.Dispose();
                }
            }
            // Empties the list so its contents are released along with this view model.
            templateViews?.Clear();
        }

        #endregion
    }
}
