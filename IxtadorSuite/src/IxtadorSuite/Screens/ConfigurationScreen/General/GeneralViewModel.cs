/*
 * Backs the general settings page of the configuration screen: it builds bindable properties for
 * the graph orientation, the refresh prompt and the display language from the shared configuration
 * singleton, and fills sorted examiner, reliability and location lists from the same source.
 * Class-level routed commands open modal dialogs for session fields, template import and export,
 * and predefined comments; they also back up the file repository or hand a restore to an external
 * tool, and zip the log folders to a file or to a mail attachment. Edits stay in the view model
 * until SaveChanges builds a replacement GeneralConfiguration and disposes the old one. Dispose
 * releases the property factory and empties the local lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Util;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.ExportImport;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.Views.PredefinedComments;
using Ixtador.Wpf.Services;
using Ionic.Zip;
using NLog;
using Telerik.Windows.Diagrams.Core;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.General
{
    public class GeneralViewModel : ViewModel
    {
        #region "Property Names and Choices"

        #region Property Names

        /// <summary>
        /// Each name is taken from a property expression when the type is initialised. The
        /// constructor passes these strings as the keys to CreateProperty, so renaming a property
        /// also updates its key.
        /// </summary>
        public static readonly string AskBeforeRefreshPropertyName = GetPropertyName(x => x.AskBeforeRefresh);
        public static readonly string PrimaryEarPropertyName = GetPropertyName(x => x.PrimaryEar);
        public static readonly string SelectedCulturePropertyName = GetPropertyName(x => x.SelectedLanguage);
        public static readonly string ExaminerSelectedItemPropertyName = GetPropertyName(x => x.ExaminerSelectedItem);
        public static readonly string ReliabilitySelectedItemPropertyName =
            GetPropertyName(x => x.ReliabilitySelectedItem);
        public static readonly string LocationSelectedItemPropertyName =
            GetPropertyName(x => x.LocationSelectedItem);

        #endregion

        #region Value Choices

        /// <summary>
        /// The choice pairs each display phrase with the stored bool: the "no ask" phrase gives
        /// false and the "ask" phrase gives true. The mapper is static, so every instance of this
        /// view model shares it.
        /// </summary>
        private static readonly Mapper<string, bool> AskBeforeRefreshValueChoices = new Mapper<string, bool>(
            new[]
                {
                    new Tuple<string, bool>(Resources.NoAskBeforeRefreshValueChoicePhrase, false),
                    new Tuple<string, bool>(Resources.AskBeforeRefreshValueChoicePhrase, true)
                })
                                                                                 {
                                                                                     CanDispose = false
                                                                                 };

        /// <summary>
        /// The graph orientation phrase maps to the ear stored in the configuration. For example,
        /// the right-left phrase stores Ear.Right and the left-right phrase stores Ear.Left, and
        /// SaveChanges reads that value back through MappedValue.
        /// </summary>
        private static readonly Mapper<string, Ear> PrimaryEarValueChoices = new Mapper<string, Ear>(
            new List<Tuple<string, Ear>>
                {
                    new Tuple<string, Ear>(Resources.GraphOrientationRightLeft, Ear.Right),
                    new Tuple<string, Ear>(Resources.GraphOrientationLeftRight, Ear.Left)
                }) {CanDispose = false};

        #endregion

        #endregion

        /// <summary>
        /// Static initialisers run in text order, so this field has to stay above the command
        /// fields that pass it to CreateRoutedUICommand. If it were moved below them, those fields
        /// would receive a null type.
        /// </summary>
        private static readonly Type ClassType = typeof(GeneralViewModel);
        private readonly Logger logger;

        #region Commands

        #region ManageSessionFields

        /// <summary>
        /// The commands are static and built once per type. The constructor binds each one to an
        /// instance handler.
        /// </summary>
        public static readonly RoutedUICommand ManageSessionFieldsCommand =
            GuiUtil.CreateRoutedUICommand(ClassType, "ManageSessionFields");

        #endregion

        #region BackupRepository

        public static readonly RoutedUICommand BackupRepositoryCommand =
            GuiUtil.CreateRoutedUICommand(ClassType, "BackupRepository");

        #endregion

        #region RestoreRepository

        public static readonly RoutedUICommand RestoreRepositoryCommand =
            GuiUtil.CreateRoutedUICommand(ClassType, "RestoreRepository");

        #endregion

        #region ExportConfigurationData

        public static readonly RoutedUICommand ExportConfigurationDataCommand =
            GuiUtil.CreateRoutedUICommand(ClassType, "ExportConfigurationData");

        #endregion

        #region ImportConfigurationData

        public static readonly RoutedUICommand ImportConfigurationDataCommand =
            GuiUtil.CreateRoutedUICommand(ClassType, "ImportConfigurationData");

        #endregion

        #region Email Logs

        public static readonly RoutedUICommand EmailLogsCommand =
            GuiUtil.CreateRoutedUICommand(ClassType, "EmailLogs");

        #endregion

        #region Save Logs

        public static readonly RoutedUICommand SaveLogsCommand =
            GuiUtil.CreateRoutedUICommand(ClassType, "SaveLogs");

        #endregion

        #region Edit Predefined Comments

        public static readonly RoutedUICommand EditPredefinedCommentCommand =
            GuiUtil.CreateRoutedUICommand(ClassType, "EditPredefinedComments");

        #endregion

        #endregion

        #region Services

        /// <summary>
        /// These three dialog services are created at the end of the constructor. The save-logs,
        /// restore and backup handlers rely on them being set.
        /// </summary>
        private readonly IFileNameDialogService openLogSaveFileDialogService;
        private readonly IFileNameDialogService openBackupFileDialogService;
        private readonly IFolderBrowseDialogService backupFolderDialogService;

        #endregion

        private readonly MappedViewModelProperty<string, bool> askBeforeRefreshProperty;
        private readonly MappedViewModelProperty<string, Ear> primaryEarProperty;
        private readonly ViewModelProperty<CultureInfo> selectedCultureProperty;
        private readonly ViewModelProperty<Examiner> examinerSelectedItemProperty;
        private readonly ViewModelProperty<Reliability> reliabilitySelectedItemProperty;
        private readonly ViewModelProperty<Location> locationSelectedItemProperty;
        private readonly ITemplateManager templateManager;
        private readonly ViewModelPropertyFactory<GeneralViewModel> propertyFactory;

        /// <summary>
        /// These culture names are passed to GetInstalledLanguages as the exclusion list when the
        /// language choices are built.
        /// </summary>
        private readonly List<string> excludedLanguages = new List<string>
                                                              {
                                                                  "da",
                                                                  "fi",
                                                                  "ja",
                                                                  "pl-PL",
                                                                  "pt",
                                                                  "sr",
                                                                  "sv",
                                                                  "tr"
                                                              };
        /// <summary>
        /// Binds the commands, then creates the properties, seeded from the current general
        /// configuration, then creates the dialog services and loads the three lists. The Load
        /// methods must come after property creation, because they set the selected-item properties
        /// and would otherwise dereference property objects that do not exist yet.
        /// </summary>
        public GeneralViewModel(IReportManagerPlugin reportManager) : base()
        {
            logger = LogManager.GetCurrentClassLogger();
            Name = Resources.GeneralPhrase;

            #region Commands

            // The configuration singleton is read once here, only to seed the initial values.
            // SaveChanges reads it again when saving.
            var configuration = IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance;
            // The template manager is kept because both the export and the import dialogs need it.
            templateManager = reportManager.TemplateManager;
            // Model Commands
            RegisterClassCommandBinding(ClassType, ManageSessionFieldsCommand, ManageSessionFieldsExecuted);
            RegisterClassCommandBinding(ClassType, BackupRepositoryCommand, BackupRepositoryExecute, BackupRepositoryCanExecute);
            RegisterClassCommandBinding(ClassType, RestoreRepositoryCommand, RestoreRepositoryExecute, RestoreRepositoryCanExecute);
            RegisterClassCommandBinding(ClassType, ExportConfigurationDataCommand, ExportConfigurationDataExecute);
            RegisterClassCommandBinding(ClassType, ImportConfigurationDataCommand, ImportConfigurationDataExecute);
            RegisterClassCommandBinding(ClassType, EmailLogsCommand, EmailLogsExecute);
            RegisterClassCommandBinding(ClassType, SaveLogsCommand, SaveLogsExecuted, SaveLogsCanExecute);
            RegisterClassCommandBinding(ClassType, EditPredefinedCommentCommand, EditPredefinedCommentExecute);

            #endregion

            #region Properties
            // Every property created below reports its changes through OnPropertyChangedEvent.
            propertyFactory = new ViewModelPropertyFactory<GeneralViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(PrimaryEarPropertyName, Resources.GraphOrientationPhrase, Resources.PrimaryEarToolTip, out primaryEarProperty, PrimaryEarValueChoices, configuration.GeneralConfiguration.PrimaryEar);
            propertyFactory.CreateProperty(AskBeforeRefreshPropertyName, Resources.AskBeforeRefreshingSessionPhrase, Resources.AskBeforeRefreshingSessionToolTip, out askBeforeRefreshProperty, AskBeforeRefreshValueChoices, configuration.GeneralConfiguration.AskBeforeRefresh);
            // GetExecutingAssembly returns the assembly that contains this class, and it is passed
            // together with the exclusion list to build the language choices.
            Assembly ixtadorCoreAssembly = Assembly.GetExecutingAssembly();
            propertyFactory.CreateProperty(SelectedCulturePropertyName, Resources.SelectLanguagePhrase, Resources.SelectLanguageToolTip, out selectedCultureProperty, IxtadorLocalization.GetInstalledLanguages(excludedLanguages, ixtadorCoreAssembly), configuration.GeneralConfiguration.SelectedCulture);
            // The three selection properties get an empty label and tooltip and no initial value.
            // LoadExaminers, LoadReliabilities and LoadLocations set them afterwards.
            propertyFactory.CreateProperty(ExaminerSelectedItemPropertyName, "", "", out examinerSelectedItemProperty);
            propertyFactory.CreateProperty(ReliabilitySelectedItemPropertyName, "", "", out reliabilitySelectedItemProperty);
            propertyFactory.CreateProperty(LocationSelectedItemPropertyName, "", "", out locationSelectedItemProperty);
            #endregion
            // Initialize dialog services
            openLogSaveFileDialogService = FileNameDialogBuilder.CreateSaveLogsToZipFileDialog();
            openBackupFileDialogService = FileNameDialogBuilder.CreateOpenRepositoryBackupFileDialog();
            backupFolderDialogService = FileNameDialogBuilder.CreateFolderBrowseDialog("","");
            LoadExaminers();
            LoadReliabilities();
            LoadLocations();
        }

        #region ViewModel Properties

        #region Examiner Selection Properties

        /// <summary>
        /// Gets or sets ExaminerSelectedItem
        /// </summary>
        public Examiner ExaminerSelectedItem
        {
            // The getter and setter forward to the property object that CreateProperty produced in
            // the constructor.
            get { return examinerSelectedItemProperty.Value; }
            set { examinerSelectedItemProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets ReliabilitySelectedItem
        /// </summary>
        public Reliability ReliabilitySelectedItem
        {
            get { return reliabilitySelectedItemProperty.Value; }
            set { reliabilitySelectedItemProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets LocationSelectedItem
        /// </summary>
        public Location LocationSelectedItem
        {
            get { return locationSelectedItemProperty.Value; }
            set { locationSelectedItemProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets Examiners
        /// </summary>
        public SortedObservableCollection<Examiner> Examiners { get; set; }

        /// <summary>
        /// Gets or sets Reliabilities
        /// </summary>
        public SortedObservableCollection<Reliability> Reliabilities { get; set; }

        /// <summary>
        /// Gets or sets Locations
        /// </summary>
        public SortedObservableCollection<Location> Locations { get; set; }
        #endregion

        #region Propertyfactory properties
        /// <summary>
        /// Exposes the property object itself, typed by its display phrase, so the view binds to
        /// phrases. The bool behind the chosen phrase is only read in SaveChanges.
        /// </summary>
        public IViewModelProperty<string> AskBeforeRefresh
        {
            get { return askBeforeRefreshProperty; }
        }

        /// <summary>
        /// Same pattern as AskBeforeRefresh: the view sees orientation phrases, and the Ear value
        /// is taken from MappedValue when saving.
        /// </summary>
        public IViewModelProperty<string> PrimaryEar
        {
            get { return primaryEarProperty; }
        }

        public IViewModelProperty<CultureInfo> SelectedLanguage
        {
            get { return selectedCultureProperty; }
        }
        #endregion
        #region Calculated Properties

        /// <summary>
        /// Get the user defined list of user defined fields
        /// </summary>
        public IEnumerable<UserDefinedFieldLabel> UserDefinedFields
        {
            // The list is read from the singleton on every get, so it reflects the current state
            // rather than a copy taken at construction.
            get { return ConfigurableUserDefinedFields.Instance.UserDefinedFieldList; }
        }
        #endregion

        #endregion

        /// <summary>
        /// Turns a lambda such as x =&gt; x.PrimaryEar into the property's name string. The static
        /// name fields above are built with it.
        /// </summary>
        private static string GetPropertyName(Expression<Func<GeneralViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region Combine Suite changed events

        /// <summary>
        /// Re-raises the incoming property name as a change on this view model, so bindings to a
        /// property of the same name refresh.
        /// </summary>
        protected void OnSelectedPatientChangedEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            RaisePropertyChangedEvent(propertyChangedEventArgs.PropertyName);
        }

        protected void OnSelectedSessionChangedEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            RaisePropertyChangedEvent(propertyChangedEventArgs.PropertyName);
        }

        #endregion

        #region Commands

        #region ManageSessionFields

        /// <summary>
        /// The dialog view model is disposed when the modal window closes, because ShowDialog
        /// blocks until then. The window is fixed to its content size and cannot be resized.
        /// </summary>
        private void ManageSessionFieldsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            using (var dialogViewModel = new ManageSessionInformationListsViewModel())
            {
                var dialogView = new ManageSessionInformationListsView();
                var dialog = WindowBuilder.CreateWindow(Resources.ManageSessionInformationListsPhrase, dialogView,
                                                        dialogViewModel, null, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                dialog.SizeToContent = SizeToContent.WidthAndHeight;
                dialog.ResizeMode = ResizeMode.NoResize;
                dialog.ShowDialog();
            }
        }

        #endregion

        #region BackupRepository & RestoreRepository

        /// <summary>
        /// Backup is only available when the main office reports a file repository; restore uses
        /// the same condition.
        /// </summary>
        private void BackupRepositoryCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainOffice.Instance.IsFileRepository;
        }

        private void RestoreRepositoryCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainOffice.Instance.IsFileRepository;
        }

        private void BackupRepositoryExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // A cancelled folder dialog ends the command before any backup is attempted.
            if (!backupFolderDialogService.ShowDialog())
            {
                return;
            }
            // An empty returned path suppresses the confirmation whisper.
            var filePath = FileRepositoryBackupRestore.BackupRepository(backupFolderDialogService.FolderPath);
            if (filePath != string.Empty)
            {
                WhisperUtil.ShowWhisper(Resources.RepositorySavedPhrase + " " + filePath, 2.5, 2.0);
            }
        }



        private void RestoreRepositoryExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (!openBackupFileDialogService.ShowDialog())
            {
                return;
            }

            // Restoring needs both a chosen backup file and an explicit Yes. Any other answer
            // returns before the restore tool is started or the suite is shut down.
            if (MessageBoxUtil.ShowQuestion(Resources.DatabaseRestoreWarningPhrase, MessageBoxButton.YesNo, owner: null, title: "Restore Repository") != MessageBoxResult.Yes)
            {
                return;
            }

            // The restore tool is looked up beside the executing assembly. The backup path is
            // wrapped in quotes inside the -BackupFile argument so that paths containing spaces
            // stay a single argument.
            var startInfo = new ProcessStartInfo
            {
                FileName =
                    Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                 "IXTADORSuiteRestoreTool.exe"),
                Arguments = "-BackupFile=\"" + openBackupFileDialogService.FileName + "\"",
                UseShellExecute = true
            };

            try
            {
                logger.Info("Starting IxtadorSuiteRestoreTool");
                logger.Info(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                         "IXTADORSuiteRestoreTool.exe"));
                // With UseShellExecute set, Process.Start may return null without throwing. That
                // case is only logged as a warning.
                var ixtadorSuiteToolProcess =  Process.Start(startInfo);
                if (ixtadorSuiteToolProcess == null)
                    logger.Warn("Process.Start returned null");
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }
            // This line is reached both after a successful start and after a logged exception, so
            // the suite shuts down either way.
            logger.Info("Shutting down Suite");
            Application.Current.Shutdown();
        }
        #endregion

        #region ExportConfigurationData

        private void ExportConfigurationDataExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog starts in the last export folder kept in Settings.
            using (var viewModel = new TemplateExportViewModel(templateManager, Settings.Default.LastTemplateExportFolder))
            {
                var view = new TemplateExportView();
                var window = WindowBuilder.CreateWindow(Resources.ExportFormatsPhrase, view, viewModel, null, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                window.Width = 700;
                window.Height = 600;
                var result = window.ShowDialog();
                // ShowDialog returns a nullable bool. Only an explicit true stores the export path
                // back into Settings; null or false leave the previous folder in place.
                if (result.HasValue && result.Value)
                {
                    Settings.Default.LastTemplateExportFolder = viewModel.LastExportPath;
                }
            }
        }
        #endregion

        #region ImportConfigurationData

        /// <summary>
        /// The import dialog receives the live general configuration as well as the template
        /// manager and the last import folder.
        /// </summary>
        private void ImportConfigurationDataExecute(object sender, ExecutedRoutedEventArgs e)
        {
            using (
                var viewModel = new TemplateImportViewModel(templateManager, IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration, Settings.Default.LastTemplateImportFolder)
                )
            {
                var view = new TemplateImportView();
                var window = WindowBuilder.CreateWindow(Resources.ImportFormatsPhrase, view, viewModel, null, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                window.Width = 650;
                window.Height = 450;

                var result = window.ShowDialog();
                // As with export, the import folder is remembered only when the dialog closes with
                // true.
                if (result.HasValue && result.Value)
                {
                    Settings.Default.LastTemplateImportFolder = viewModel.LastImportPath;
                }
            }
        }
        #endregion

        #region Email Logs

        /// <summary>
        /// The mail carries a fixed subject, the service address from Settings as its recipient,
        /// and a freshly zipped copy of the logs as its attachment. ShowDialog shows the message
        /// before it is sent.
        /// </summary>
        private static void EmailLogsExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var message = new MapiMailMessage("IXTADOR Suite Logs", Resources.EmailMessagePhrase);
            message.Recipients.Add(Settings.Default.DefaultServiceEmail);
            message.Files.Add(ZipLogs());
            message.ShowDialog();
        }

        #endregion

        #region Save Logs

        private void SaveLogsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A cancelled save dialog writes no archive.
            if (!openLogSaveFileDialogService.ShowDialog())
            {
                return;
            }
            ZipLogs(openLogSaveFileDialogService.FileName);
        }

        private void SaveLogsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This guard only checks that the dialog service was created. The constructor always
            // creates it, so the command is enabled once construction has finished.
            e.CanExecute = openLogSaveFileDialogService != null;
        }

        /// <summary>
        /// Create a Zip file in the windows temporary directory and then return its path
        /// </summary>
        private static string ZipLogs()
        {
            // The file name is stamped with the time down to hundredths of a second, for example
            // "IXTADOR Suite Logs_20240131_142501.37.zip". This keeps repeated exports from
            // overwriting one another. The temp directory path is concatenated directly, so it
            // must end with a path separator.
            return ZipLogs(string.Format("{0}IXTADOR Suite Logs_{1:yyyyMMdd_HHmmss.ff}.zip",
                                         FileUtil.GetTempDirectoryPath(), DateTime.Now));
        }

        /// <summary>
        /// Zip all the appropriate logs to the given file
        /// </summary>
        /// <param name="zipFileName">The full path to the file that the logs are to be zipped</param>
        /// <returns>The path to the zip file</returns>
        private static string ZipLogs(string zipFileName)
        {
            // Both log folders sit under the machine-wide application data folder, one for the
            // suite and one for the instrument service.
            var suiteLogsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Suite", "Logs");
            var instrumentLogsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "GalvoTor", "Logs");
            using (var zipFile = new ZipFile())
            {
                // Each folder goes into the archive under its own top-level entry, so the two sets
                // of logs stay apart inside the zip.
                zipFile.AddDirectory(suiteLogsFolder, "Suite");
                zipFile.AddDirectory(instrumentLogsFolder, "Instrument Service");
                // The ZipFile is disposed by the using block after Save, and the same path is then
                // returned to the caller.
                zipFile.Save(zipFileName);
            }
            return zipFileName;
        }

        #endregion

        #endregion

        public void SaveChanges(bool showLanguageWarning)
        {
            var configuration = IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance;
            // A selected culture named zh-CHS is replaced with zh-Hans before it is stored; any
            // other culture, for example de-DE, passes through unchanged. The replacement is also
            // written back into the view model property.
            selectedCultureProperty.Value = selectedCultureProperty.Value.Name.Equals("zh-CHS")
                                                ? new CultureInfo("zh-Hans")
                                                : selectedCultureProperty.Value;
            // The old configuration is kept because its lists are copied below and it is disposed
            // at the end of this method.
            var oldConfiguration = configuration.GeneralConfiguration;
            // The new configuration is built from the old one, and then the three edited values
            // replace the old ones.
            configuration.GeneralConfiguration = new GeneralConfiguration(configuration.GeneralConfiguration)
                                                     {
                                                         PrimaryEar = primaryEarProperty.MappedValue,
                                                         AskBeforeRefresh = askBeforeRefreshProperty.MappedValue,
                                                         SelectedCulture = selectedCultureProperty.Value
                                                     };

            #region Save Examiners
            // Each examiner is rebuilt with its copy constructor into a new collection. The new
            // configuration therefore holds its own entries before the old configuration is
            // disposed. The entries come from the old configuration, not from this view model's
            // Examiners list.
            var examiners = new SortedObservableCollection<Examiner>();
            foreach (var examiner in oldConfiguration.Examiners)
            {
                var examinerModel = new Examiner(examiner);
                examiners.Add(examinerModel);
            }
            configuration.GeneralConfiguration.Examiners =  examiners;

            #endregion

            #region Save Locations
            // Same copy step for locations.
            var locations = new SortedObservableCollection<Location>();
            foreach (var location in oldConfiguration.Locations)
            {
                var locationModel = new Location(location);
                locations.Add(locationModel);
            }
            configuration.GeneralConfiguration.Locations = locations;

            #endregion

            #region Save Reliabilities

            // Same copy step for reliabilities.
            var reliabilities = new SortedObservableCollection<Reliability>();
            foreach (var reliability in oldConfiguration.Reliabilities)
            {
                var reliabilityModel = new Reliability(reliability);
                reliabilities.Add(reliabilityModel);
            }
            configuration.GeneralConfiguration.Reliabilities = reliabilities;

            #endregion

            #region Save Physicians

            // Physicians are copied in the same way, even though this view model does not show a
            // physician list.
            var physicians = new SortedObservableCollection<Physician>();
            foreach (var physician in oldConfiguration.Physicians)
            {
                var physicianModel = new Physician(physician);
                physicians.Add(physicianModel);
            }
            configuration.GeneralConfiguration.Physicians = physicians;

            #endregion

            // The restart warning appears only when the language property reports a change and the
            // caller asks for it.
            if (SelectedLanguage.IsChanged() && showLanguageWarning)
            {
                MessageBoxUtil.ShowWarning(Resources.LanguageRestartPhrase);
            }

            // Disposal comes last, after every copy above has read the old collections.
            if (oldConfiguration != null)
            {
                ((IDisposable)oldConfiguration).Dispose();
            }
        }

        #region Predefined Clinical Comment Editor methods

        #region Edit Predefined Comment
        /// <summary>
        /// The window variable is declared before the using block so that the Closing handler below
        /// can name the window as the owner of its warning.
        /// </summary>
        private static void EditPredefinedCommentExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Window window;

            using (
                var vm =
                    new PredefinedCommentEditorViewModel(
                        new FontFamily(Settings.Default.PredefinedCommentFontFamily),
                        Settings.Default.PredefinedCommentFontSize)
                )
            {
                var view = new PredefinedCommentEditorView();

                window = WindowBuilder.CreateWindow(Resources.PredefinedCommentsEditorPhrase, view, vm, null, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                window.Width = 925;
                window.Height = 500;


                // Closing is cancelled with a warning while the editor reports that it cannot
                // close. This keeps the dialog open until the current action is finished.
                window.Closing += (o, args) =>
                                  {
                                      if (vm.IsCloseEnabled)
                                      {
                                          return;
                                      }

                                      MessageBoxUtil.ShowWarning(Resources.CompleteCurrentActionPhrase, window, Resources.CompleteCurrentActionTitle);
                                      args.Cancel = true;
                                  };

                window.ShowDialog();
                // The editor's font family and size are written to Settings and saved whenever the
                // dialog closes, whatever its result.
                Settings.Default.PredefinedCommentFontFamily = vm.PredefinedCommentFontFamily.Source;
                Settings.Default.PredefinedCommentFontSize = vm.PredefinedCommentFontSize;
                Settings.Default.Save();

            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Copies the configured examiners into a new local collection, sorts it by name, and
        /// selects the first entry. When the list is empty, the selection property keeps whatever
        /// value it was created with.
        /// </summary>
        private void LoadExaminers()
        {
            Examiners = new SortedObservableCollection<Examiner>();
            Examiners.AddRange(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.Examiners);
            SortExaminers();

            if (Examiners.Count > 0)
            {
                ExaminerSelectedItem = Examiners[0];
            }
        }

        private void SortExaminers()
        {
            // Lists with zero or one item are already in order, so the sort is skipped.
            if (Examiners.Count < 2)
            {
                return;
            }

            Examiners.Sort(x => x.Name);
        }

        /// <summary>
        /// Same load, sort and select-first sequence as the examiners, applied to reliabilities.
        /// </summary>
        private void LoadReliabilities()
        {
            Reliabilities = new SortedObservableCollection<Reliability>();
            Reliabilities.AddRange(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.Reliabilities);
            SortReliabilities();

            if (Reliabilities.Count > 0)
            {
                ReliabilitySelectedItem = Reliabilities[0];
            }
        }

        private void SortReliabilities()
        {
            if (Reliabilities.Count < 2)
            {
                return;
            }

            Reliabilities.Sort(x => x.Name);
        }

        /// <summary>
        /// Same sequence again for locations.
        /// </summary>
        private void LoadLocations()
        {
            Locations = new SortedObservableCollection<Location>();
            Locations.AddRange(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration.Locations);
            SortLocations();

            if (Locations.Count > 0)
            {
                LocationSelectedItem = Locations[0];
            }
        }

        private void SortLocations()
        {
            if (Locations.Count < 2)
            {
                return;
            }

            Locations.Sort(x => x.Name);
        }

        /// <summary>
        /// Clearing these lists empties only the collections built in the Load methods. The
        /// configuration's own collections, which were copied by AddRange, are not touched.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            Examiners.Clear();
            Locations.Clear();
            Reliabilities.Clear();
        }
    }
}
