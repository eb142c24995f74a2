/*
 * Backs a WPF export dialog: the user moves user-defined templates between a choice list and a
 * picked list, picks the data categories to export, and the result is written into one zip
 * archive. The constructor registers class-level routed command bindings, creates the observable
 * properties through a property factory and loads the choice list from the template manager. The
 * Add and Remove commands move items between the two collections, and their CanExecute handlers
 * enable the buttons from selection and list counts. Export runs ExportTasks, which rechecks the
 * options, the picked list and the path before calling ExportData. ExportData builds one XML
 * document with a section per checked category, saves it beside the target path, zips it and
 * deletes the XML. CompletionStatus records the outcome of Export or Cancel, and Dispose releases
 * the property factory and clears the collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Repositories;
using Ionic.Zip;
using NLog;
using Ixtador.Wpf.Services;

namespace ValbeLia.IxtadorSuiteCore.ExportImport
{
    /// <summary>
    /// Model for the TemplateExportControl GUI
    /// see FW design document for more details
    /// </summary>
    public class TemplateExportViewModel : ViewModel
    {
        /// <summary>
        /// Shared NLog logger for the class; ExportTasks and every section of ExportData write
        /// their caught exceptions here.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each property-name constant is derived from a lambda over the matching property, so the
        /// string follows the property if it is renamed; the constructor uses these names to create
        /// the factory properties.
        /// </summary>
        public static readonly string CompletionStatusPropertyName = TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.CompletionStatus);
        /// <summary>
        /// Holds the value that CompletionStatus exposes; only ExportExecuted and CancelExecuted
        /// assign it.
        /// </summary>
        private readonly ViewModelProperty<bool?> completionStatusProperty;

        public static readonly string SelectedTemplatePropertyName = TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.SelectedTemplate);
        private readonly ViewModelProperty<TemplateInfo> selectedTemplateProperty; 

        public static readonly string ExportFilePathPropertyName = TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.ExportFilePath);
        private readonly ViewModelProperty<string> exportFilePathProperty;

        public static readonly string IsExportCommentsCheckedPropertyName =
            TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.IsExportCommentsChecked);
        /// <summary>
        /// The seven check flags are plain Property&lt;bool&gt; values, each created false in the
        /// constructor; ExportCanExecute, ExportTasks and ExportData all read them to decide what
        /// to write.
        /// </summary>
        private readonly Property<bool> isExportCommentsCheckedProperty;

        public static readonly string IsExportTemplatesCheckedPropertyName =
            TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.IsExportTemplatesChecked);
        private readonly Property<bool> isExportTemplatesCheckedProperty;

        public static readonly string IsExportPhysiciansCheckedPropertyName =
            TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.IsExportPhysiciansChecked);
        private readonly Property<bool> isExportPhysiciansCheckedProperty;

        public static readonly string IsExportLocationsCheckedPropertyName =
            TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.IsExportLocationsChecked);
        private readonly Property<bool> isExportLocationsCheckedProperty;

        public static readonly string IsExportExaminersCheckedPropertyName =
            TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.IsExportExaminersChecked);
        private readonly Property<bool> isExportExaminersCheckedProperty;

        public static readonly string IsExportReliabilitiesCheckedPropertyName =
            TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.IsExportReliabilitiesChecked);
        private readonly Property<bool> isExportReliabilitiesCheckedProperty;

        public static readonly string IsExportFacilityCheckedPropertyName =
            TypeUtil.GetPropertyName<TemplateExportViewModel>(x => x.IsExportFacilityChecked);
        private readonly Property<bool> isExportFacilityCheckedProperty;

        // cached type, used when registering all command bindings
        private static readonly Type ClassType = typeof(TemplateExportViewModel);

        /// <summary>
        /// Starts as the path passed to the constructor and, after an export runs, is replaced with
        /// the directory of the dialog's chosen file; LastExportPath exposes it.
        /// </summary>
        private string lastExportPath;

        /// <summary>
        /// Templates chosen for export; ExportData iterates it when templates are checked. The move
        /// commands take items out of one list as they add them to the other, so an item sits in
        /// one list at a time.
        /// </summary>
        private readonly ObservableCollection<ITemplateInfo> pickedList =
            new ObservableCollection<ITemplateInfo>();

        // contains TemplateInfo objects available for export, and which
        // are stored in the template info list
        private ObservableCollection<ITemplateInfo> choiceList =
            new ObservableCollection<ITemplateInfo>();

        /// <summary>
        /// Routed commands are static and are bound through RegisterClassCommandBinding in the
        /// constructor, with ClassType as the owner type.
        /// </summary>
        public static readonly RoutedUICommand AddItemsCommand = GuiUtil.CreateRoutedUICommand(
            ClassType, "AddItems");

        public static readonly RoutedUICommand RemoveItemsCommand = GuiUtil.CreateRoutedUICommand(
            ClassType, "RemoveItems");

        public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(
            ClassType, "Cancel");

        /// <summary>
        /// Unlike the move commands, Export and Browse take their text from resources.
        /// </summary>
        public static readonly RoutedUICommand ExportCommand = GuiUtil.CreateRoutedUICommand(
            ClassType, Resources.ExportPhrase);

        public static readonly RoutedUICommand ExportBrowseCommand = GuiUtil.CreateRoutedUICommand(
            ClassType, Resources.BrowsePhrase);

        public static readonly RoutedUICommand AddAllCommand = GuiUtil.CreateRoutedUICommand(
            ClassType, "AddAll");

        public static readonly RoutedUICommand RemoveAllCommand = GuiUtil.CreateRoutedUICommand(
            ClassType, "RemoveAll");

        // IFileNameDialogService object for performing export and browse operations
        private IFileNameDialogService openFileDialogService;

        /// <summary>
        /// Creates the observable properties and forwards their change notifications to
        /// OnPropertyChangedEvent; Dispose releases it.
        /// </summary>
        private ViewModelPropertyFactory<TemplateExportViewModel> propertyFactory;

        // GUI Text
        private const string TemplateExport = "Template Export";

        // Connects the template manager
        public ITemplateManager templateManager { get; private set; }

        #region ctor
        /// <summary>
        /// constructor for TemplateExportViewModel
        /// </summary>
        /// <param name="templateManager">ITemplateManager object to use when retrieving template objects</param>
        public TemplateExportViewModel(ITemplateManager templateManager, 
            string lastPath)
        {
            Name = TemplateExport;

            // Each binding pairs an Executed handler with a CanExecute handler; Cancel passes
            // null, so it has no CanExecute handler of its own here.
            RegisterClassCommandBinding(ClassType, AddItemsCommand, AddItemsExecuted, AddItemsCanExecute);
            RegisterClassCommandBinding(ClassType, RemoveItemsCommand, RemoveItemsExecuted, RemoveItemsCanExecute);
            RegisterClassCommandBinding(ClassType, ExportCommand, ExportExecuted, ExportCanExecute);
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted, null);
            RegisterClassCommandBinding(ClassType, ExportBrowseCommand, ExportBrowseExecuted, ExportBrowseCanExecute);
            RegisterClassCommandBinding(ClassType, AddAllCommand, AddAllExecuted, AddAllCanExecute);
            RegisterClassCommandBinding(ClassType, RemoveAllCommand, RemoveAllExecuted, RemoveAllCanExecute);

            // The factory must exist before any CreateProperty call below, and the properties must
            // exist before exportFilePathProperty.Value is assigned further down.
            propertyFactory = new ViewModelPropertyFactory<TemplateExportViewModel>(OnPropertyChangedEvent);

            // Create properties
            propertyFactory.CreateProperty(CompletionStatusPropertyName, String.Empty, String.Empty, out completionStatusProperty, null);
            propertyFactory.CreateProperty(SelectedTemplatePropertyName, String.Empty, String.Empty, out selectedTemplateProperty, null);
            propertyFactory.CreateProperty(ExportFilePathPropertyName, String.Empty, String.Empty, out exportFilePathProperty, null);
            // Every option flag starts false, so Export stays disabled until at least one is
            // checked.
            propertyFactory.CreateProperty(IsExportCommentsCheckedPropertyName, out isExportCommentsCheckedProperty, false);
            propertyFactory.CreateProperty(IsExportTemplatesCheckedPropertyName, out isExportTemplatesCheckedProperty, false);
            propertyFactory.CreateProperty(IsExportReliabilitiesCheckedPropertyName, out isExportReliabilitiesCheckedProperty, false);
            propertyFactory.CreateProperty(IsExportExaminersCheckedPropertyName, out isExportExaminersCheckedProperty, false);
            propertyFactory.CreateProperty(IsExportLocationsCheckedPropertyName, out isExportLocationsCheckedProperty, false);
            propertyFactory.CreateProperty(IsExportPhysiciansCheckedPropertyName, out isExportPhysiciansCheckedProperty, false);
            propertyFactory.CreateProperty(IsExportFacilityCheckedPropertyName, out isExportFacilityCheckedProperty, false);

            // validate and set the param values to internal references
            this.templateManager = ArgumentUtil.VerifyMandatoryArgument(templateManager, "templateManager");

            // initialize the CommandParametersList variables
            SelectedItemsAdd = new ObservableCollection<TemplateInfo>();
            // Both selection collections must be set here because AddItemsCanExecute and
            // RemoveItemsCanExecute read their Count without a null check.
            SelectedItemsRemove = new ObservableCollection<TemplateInfo>();

            // initialize the property values
            exportFilePathProperty.Value = String.Empty;

            // set last export path
            lastExportPath = lastPath;

            // create the open file dialog service
            openFileDialogService = FileNameDialogBuilder.CreateSaveZipFileDialog(lastExportPath);

            // initialize the knowledge store template selection lists
            LoadChoiceList();
        }
        #endregion

        #region Properties

        /// <summary>
        /// The field is readonly, so bindings track changes through the collection's own
        /// notifications on one stable instance.
        /// </summary>
        public ObservableCollection<ITemplateInfo> PickedList
        {
            get { return this.pickedList; }
        }

        /// <summary>
        /// The backing field is reassigned by LoadChoiceList, so this returns the collection built
        /// by the latest load.
        /// </summary>
        public ObservableCollection<ITemplateInfo> ChoiceList
        {
            get { return this.choiceList; }
        }

        // add and remove item collections are used to track the items
        // that are selected in the GUI family list

        public ObservableCollection<TemplateInfo> SelectedItemsAdd { get; set; }

        /// <summary>
        /// The view fills these with the rows selected in each list; the Add and Remove handlers
        /// take a snapshot of them before moving items.
        /// </summary>
        public ObservableCollection<TemplateInfo> SelectedItemsRemove { get; set; }

        /// <summary>
        /// get whether the export was completed
        /// </summary>
        public bool? CompletionStatus
        {
            // This is false after Cancel or a failed Export and true once Export has succeeded.
            get { return completionStatusProperty.Value; }
        }

        /// <summary>
        /// the currently selected template (for preview)
        /// </summary>
        public TemplateInfo SelectedTemplate
        {
            // Only stored and raised through the property; no other member here reads it.
            get { return selectedTemplateProperty.Value; }
            set { selectedTemplateProperty.Value = value; }
        }

        /// <summary>
        /// set as an IFileNameDialogService object to use when obtaining
        /// the export file path from the user
        /// optional, if not set the browse command is disabled
        /// </summary>
        public IFileNameDialogService OpenFileDialogService
        {
            // Write-only: replaces the dialog created in the constructor; setting null disables
            // Browse through ExportBrowseCanExecute.
            set { this.openFileDialogService = value; }
        }

        /// <summary>
        /// Returns the property object itself rather than its string, so the view can bind to
        /// Value; ExportData reads the same Value to build the output paths.
        /// </summary>
        public IViewModelProperty<string> ExportFilePath
        {
            get { return exportFilePathProperty; }
        }

        /// <summary>
        /// Reports lastExportPath, which changes only after ExportData has run without an escaping
        /// exception.
        /// </summary>
        public string LastExportPath
        {
            get { return this.lastExportPath; }
        }

        public bool IsExportCommentsChecked
        {
            get { return this.isExportCommentsCheckedProperty.Value; }
            set { this.isExportCommentsCheckedProperty.Value = value; }
        }

        public bool IsExportTemplatesChecked
        {
            get { return this.isExportTemplatesCheckedProperty.Value; }
            set { this.isExportTemplatesCheckedProperty.Value = value; }
        }

        public bool IsExportPhysiciansChecked
        {
            get { return this.isExportPhysiciansCheckedProperty.Value; }
            set { this.isExportPhysiciansCheckedProperty.Value = value; }
        }

        public bool IsExportLocationsChecked
        {
            get { return this.isExportLocationsCheckedProperty.Value; }
            set { this.isExportLocationsCheckedProperty.Value = value; }
        }

        public bool IsExportExaminersChecked
        {
            get { return this.isExportExaminersCheckedProperty.Value; }
            set { this.isExportExaminersCheckedProperty.Value = value; }
        }

        public bool IsExportReliabilitiesChecked
        {
            get { return this.isExportReliabilitiesCheckedProperty.Value; }
            set { this.isExportReliabilitiesCheckedProperty.Value = value; }
        }

        public bool IsExportFacilityChecked
        {
            get { return this.isExportFacilityCheckedProperty.Value; }
            set { this.isExportFacilityCheckedProperty.Value = value; }
        }

        #endregion Properties

        /// <summary>
        /// Loads the user defined template info objects from the template manager
        /// </summary>
        private void LoadChoiceList()
        {
            // Keeps only templates whose Type is UserDefined, and needs templateManager, which the
            // constructor verifies before calling this. Example: of three templates with one
            // user-defined, the choice list gets one item.
            choiceList =
                new ObservableCollection<ITemplateInfo>(from t in templateManager.GetTemplateInfoList()
                    where t.Type.Equals(TemplateType.UserDefined)
                    select t);
        }

        /// <summary>
        /// Moves the selected items from the choice list to the picked list
        /// </summary>
        public void AddItemsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Iterates a snapshot of SelectedItemsAdd, so changes to that collection while items
            // leave choiceList cannot disturb the loop; items already in pickedList are skipped,
            // which keeps duplicates out.
            foreach (var item in from d in new ObservableCollection<TemplateInfo>(SelectedItemsAdd) where !pickedList.Contains(d) select d)
            {
                // add new item to right and remove from left
                pickedList.Add(item);
                choiceList.Remove(item);
            }
        }

        /// <summary>
        /// CanExcute for the AddItems Command
        /// </summary>
        public void AddItemsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever anything is selected in the choice list, even if every selected
            // item is already picked.
            e.CanExecute = SelectedItemsAdd.Count > 0;
        }

        /// <summary>
        /// Moves the selected items from the picked list back to the choice list
        /// </summary>
        public void RemoveItemsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Mirror of AddItemsExecuted: works on a snapshot and moves only items that are
            // actually in pickedList.
            foreach (var item in from d in new ObservableCollection<TemplateInfo>(SelectedItemsRemove) where pickedList.Contains(d) select d)
            {
                //Remove new item from right and Add item from left
                pickedList.Remove(item);
                choiceList.Add(item);
            }
        }

        /// <summary>
        /// Enable or Disable RemoveTest Buttons
        /// </summary>
        public void RemoveItemsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Depends on the selection count alone.
            e.CanExecute = SelectedItemsRemove.Count > 0;
        }

        /// <summary>
        /// Adds all items to PickedFamilyView
        /// </summary>
        public void AddAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Copies choiceList first because the loop removes from it; enumerating the live
            // collection would throw once it changes.
            foreach (var item in new List<ITemplateInfo>(choiceList))
            {
                // insert the new item and delete from old item
                pickedList.Add(item);
                choiceList.Remove(item);
            }
        }

        /// <summary>
        /// used to enable or disable the Add All Button/function
        /// </summary>
        public void AddAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled once every template has been moved to the picked list.
            e.CanExecute = choiceList.Count > 0;
        }

        /// <summary>
        /// removes all items from the picked family view
        /// </summary>
        public void RemoveAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same snapshot pattern as AddAllExecuted in the other direction; returned items are
            // appended to the end of choiceList.
            foreach (var item in new List<ITemplateInfo>(pickedList))
            {
                // insert the new item and delete from old item
                choiceList.Add(item);
                pickedList.Remove(item);
            }
        }

        /// <summary>
        /// used to enable or disable the remove all button/function
        /// </summary>
        public void RemoveAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = pickedList.Count > 0;
        }

        /// <summary>
        /// Verify that the export browse button is valid to run
        /// </summary>
        public void ExportBrowseCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the presence of a dialog service is checked, not its state.
            e.CanExecute = openFileDialogService != null;
        }

        /// <summary>
        /// Method invoked when user clicks on Browse Button: changes ViewModel variable
        /// </summary>
        private void ExportBrowseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The path changes only when the dialog reports acceptance; a cancelled dialog leaves
            // the previous path.
            if (openFileDialogService != null && openFileDialogService.ShowDialog())
            {
                // ExportCanExecute and ExportData both require this value to be non-empty.
                exportFilePathProperty.Value = openFileDialogService.FileName;
            }
        }

        /// <summary>
        /// determine if the Export can be executed
        /// </summary>
        private void ExportCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Check to see if at least one option has been check from the
            // export gui page
            e.CanExecute = (isExportCommentsCheckedProperty.Value ||
                            isExportPhysiciansCheckedProperty.Value ||
                            isExportLocationsCheckedProperty.Value ||
                            isExportExaminersCheckedProperty.Value ||
                            isExportReliabilitiesCheckedProperty.Value ||
                            isExportFacilityCheckedProperty.Value ||
                            isExportTemplatesCheckedProperty.Value) &&
                           (!isExportTemplatesCheckedProperty.Value || PickedList.Count != 0) &&
                           ExportFilePath.Value.Length > 0;
        }

        /// <summary>
        /// Performs the export and remembers the export directory
        /// </summary>
        public bool ExportTasks()
        {
            // Any exception escaping ExportData, such as a failed zip save or file delete, is
            // logged and turned into a false result; failures inside each category are caught in
            // ExportData and do not reach here.
            try
            {
                // Repeats ExportCanExecute's three conditions. Example: only Templates checked
                // with an empty PickedList fails the second test, so nothing is written, yet the
                // method still returns true; Comments checked, an empty PickedList and the path
                // out.zip pass all three.
                if (isExportCommentsCheckedProperty.Value ||
                    isExportPhysiciansCheckedProperty.Value ||
                    isExportLocationsCheckedProperty.Value ||
                    isExportExaminersCheckedProperty.Value ||
                    isExportReliabilitiesCheckedProperty.Value ||
                    isExportFacilityCheckedProperty.Value ||
                    isExportTemplatesCheckedProperty.Value)
                {
                    if (!isExportTemplatesCheckedProperty.Value || PickedList.Count != 0)
                    {
                        if (ExportFilePath.Value.Length > 0)
                        {
                            // export all necessary items for user
                            ExportData();
                            // The remembered directory is taken from the dialog service's FileName
                            // rather than from ExportFilePath.
                            lastExportPath = Path.GetDirectoryName(openFileDialogService.FileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exports the selected items from the system to the file system
        /// </summary>
        private void ExportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Shows a busy whisper before the work starts; it is closed after the task returns,
            // whatever ExportTasks returned.
            WhisperUtil.ShowWorkWhisper(Resources.ExportingPhrase + " " + Resources.PleaseWaitPhrase, 2.5, 2);                     

            bool exported = false;
            // The lambda writes into the captured local, so the result is visible here once the
            // task has run.
            Task task = new Task(() => exported = ExportTasks());
            // RunSynchronously runs the task on the calling thread when the scheduler allows it,
            // so this handler waits until the export finishes and exported is set before it is
            // read.
            task.RunSynchronously();

            WhisperUtil.CloseWorkWhisper();

            if (!exported)
            {
                // A null resource text falls back to an empty message.
                MessageBoxUtil.ShowWarning(Resources.UnexpectedErrorPhrase ?? "");
            }

            // set completion status
            completionStatusProperty.Value = exported;
        }

        /// <summary>
        /// Sets the CompletionStatus property for reference when closing
        /// </summary>
        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // cancel export
            completionStatusProperty.Value = false;
        }

        /// <summary>
        /// Exports the selected data to a zip archive
        /// </summary>
        private void ExportData()
        {
            // validate the export is possible
            if (
                (!IsExportCommentsChecked &&
                 !IsExportTemplatesChecked &&
                 !IsExportPhysiciansChecked &&
                 !IsExportExaminersChecked &&
                 !IsExportReliabilitiesChecked &&
                 !IsExportFacilityChecked &&
                 !IsExportLocationsChecked) ||
                (IsExportTemplatesChecked && PickedList.Count <= 0) ||
                ExportFilePath.Value.Length <= 0)
            {
                // Same guard as ExportTasks, so ExportData writes no file when there is nothing to
                // export or no path.
                return;
            }

            // One crypto factory is shared by the template repository and by the comment
            // repository created later.
            CryptoTextReaderWriterFactory crypto = new CryptoTextReaderWriterFactory();

            // Built from the reporting configuration paths; used here to load each picked template
            // and to save the XML document.
            FilesystemTemplateRepository templateRepository = new FilesystemTemplateRepository(
                templateManager.ReportingConfiguration.TemplateRepositoryDirectoryPath,
                templateManager.ReportingConfiguration.LockedTemplateRepositoryPath,
                crypto,
                templateManager.ReportObjectFactory);

            // create our xml holders
            XDocument xmlDocument = new XDocument(new XElement("ExportedData"));
            // The facility and the general configuration are read at the start, whichever options
            // are checked; the physician, examiner, location and reliability sections iterate
            // collections of this configuration.
            Facility facility = FacilityUtil.Instance.GetFacility();
            GeneralConfiguration generalConfiguration = GeneralConfiguration.CreateGeneralConfiguration();
            XmlSerializer generalConfigSerializer = new XmlSerializer("GeneralConfiguration");
            generalConfiguration.Serialize(generalConfigSerializer);

            // Each category runs in its own try block: a failure shows a warning and logs it, the
            // section may be left partly filled because its element is attached before the loop,
            // and the later sections still run.
            if (IsExportPhysiciansChecked)
            {
                try
                {
                    XElement exportedPhysicians = new XElement("ExportedPhysicians");
                    xmlDocument.Root.Add(exportedPhysicians);

                    foreach (Physician physicianInfo in generalConfiguration.Physicians)
                    {
                        // A fresh serializer for each item, so each entry's XElement holds only
                        // that physician.
                        XmlSerializer physicianSerializer = new XmlSerializer("ExportedPhysicians");
                        XElement physicianXml = new XElement("ExportedPhysician");
                        physicianInfo.Serialize(physicianSerializer);
                        physicianXml.Add(physicianSerializer.XElement);
                        exportedPhysicians.Add(physicianXml);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxUtil.ShowWarning(Resources.ErrorExportingPhysiciansPhrase ?? "");
                    Logger.Error(Resources.ErrorExportingPhysiciansPhrase ?? "");
                    Logger.Error(ex);
                }
            }

            if (IsExportExaminersChecked)
            {
                try
                {
                    XElement exportedExaminers = new XElement("ExportedExaminers");
                    xmlDocument.Root.Add(exportedExaminers);

                    foreach (Examiner examinerInfo in generalConfiguration.Examiners)
                    {
                        // Same per-item pattern as the physicians section.
                        XmlSerializer examinerSerializer = new XmlSerializer("ExportedExaminers");
                        XElement examinerXml = new XElement("ExportedExaminers");
                        examinerInfo.Serialize(examinerSerializer);
                        examinerXml.Add(examinerSerializer.XElement);
                        exportedExaminers.Add(examinerXml);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxUtil.ShowWarning(Resources.ErrorExportingExaminersPhrase ?? "");
                    Logger.Error($"Error exporting: {Resources.ErrorExportingExaminersPhrase}");
                    Logger.Error(ex);
                }
            }

            if (IsExportLocationsChecked)
            {
                try
                {
                    XElement exportedLocations = new XElement("ExportedLocations");
                    xmlDocument.Root.Add(exportedLocations);

                    foreach (Location locationInfo in generalConfiguration.Locations)
                    {
                        // Same per-item pattern; each location is wrapped in its own
                        // ExportedLocation element.
                        XmlSerializer locationSerializer = new XmlSerializer("ExportedLocations");
                        XElement locationXml = new XElement("ExportedLocation");
                        locationInfo.Serialize(locationSerializer);
                        locationXml.Add(locationSerializer.XElement);
                        exportedLocations.Add(locationXml);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxUtil.ShowWarning(Resources.ErrorExportingLocationsPhrase ?? "");
                    Logger.Error("Error exporting: " + Resources.ErrorExportingLocationsPhrase);
                    Logger.Error(ex);
                }
            }

            if (IsExportReliabilitiesChecked)
            {
                try
                {
                    XElement exportedReliabilities = new XElement("ExportedReliabilities");
                    xmlDocument.Root.Add(exportedReliabilities);

                    foreach (Reliability reliabilityInfo in generalConfiguration.Reliabilities)
                    {
                        // Same per-item pattern for reliabilities.
                        XmlSerializer reliabilitySerializer = new XmlSerializer("ExportedReliabilities");
                        XElement reliabilityXml = new XElement("ExportedReliability");
                        reliabilityInfo.Serialize(reliabilitySerializer);
                        reliabilityXml.Add(reliabilitySerializer.XElement);
                        exportedReliabilities.Add(reliabilityXml);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxUtil.ShowWarning(Resources.ErrorExportingReliabilitiesPhrase ?? "");
                    Logger.Error("Error exporting: " + Resources.ErrorExportingReliabilitiesPhrase);
                    Logger.Error(ex);
                }
            }

            // Unlike the sections above, templates catch errors per item, so one failing template
            // is reported by name and the rest are still exported.
            if (IsExportTemplatesChecked)
            {
                // export the templates
                XElement exportedTemplates = new XElement("ExportedTemplates");
                xmlDocument.Root.Add(exportedTemplates);

                foreach (ITemplateInfo templateInfo in PickedList)
                {
                    try
                    {
                        XmlSerializer templateInfoSerializer = new XmlSerializer("TemplateInfo");
                        XElement templateInfoXml = new XElement("ExportedTemplate");
                        // A template for which the repository returns null is skipped without a
                        // warning.
                        ITemplate template = templateRepository.GetTemplate(templateInfo, false);
                        if (template == null) continue;

                        // ensure the Template Info entity id references the actual template
                        if (!Equals(templateInfo.EntityId, template.EntityId))
                        {
                            // Updates the picked TemplateInfo in place, so the exported info
                            // points at the loaded template's EntityId; the object keeps that
                            // change after the export.
                            templateInfo.EntityId = template.EntityId;
                        }

                        // serialize and set the exported template info
                        templateInfo.Serialize(templateInfoSerializer);
                        templateInfoXml.Add(templateInfoSerializer.XElement);

                        // serialize and set the exported template
                        XmlSerializer templateSerializer = new XmlSerializer("Template");
                        // Each exported template element carries two children: the serialized info
                        // first, then the template itself.
                        template.Serialize(templateSerializer);
                        templateInfoXml.Add(templateSerializer.XElement);

                        // add the element to export
                        exportedTemplates.Add(templateInfoXml);
                    }
                    catch (Exception ex)
                    {
                        // Runs once per failing template, so several failures show several message
                        // boxes, each naming its template.
                        MessageBoxUtil.ShowWarning(($"{Resources.ErrorExportingTemplatePhrase}: {templateInfo.Name}"));
                        Logger.Error($"Error exporting: {templateInfo.Name}");
                        Logger.Error(ex);
                    }
                }
            }

            if (IsExportCommentsChecked)
            {
                // export the predefined comments
                XElement exportedComments = new XElement("ExportedPredefinedComments");
                xmlDocument.Root.Add(exportedComments);

                // obtain a new instance of a predefined comment repository to avoid issues
                // with hardware configurations
                PredefinedCommentRepository commentRepository = new PredefinedCommentRepository(ConfigurationUtil.PredefinedCommentRepositoryFilePath,
                    crypto);

                // create a copy of the current list to avoid issues with changes during the conversion
                // we only want to export what exists when the user starts the export
                List<PredefinedComment> curComments =
                    new List<PredefinedComment>(
                        commentRepository.GetPredefinedCommentList());

                // Iterates the snapshot taken above; a comment that fails to convert is reported
                // by name and left out.
                foreach (PredefinedComment comment in curComments)
                {
                    try
                    {
                        // Comments are converted by PredefinedCommentXml rather than written
                        // through an XmlSerializer like the other sections.
                        exportedComments.Add(PredefinedCommentXml.Convert(comment));
                    }
                    catch (Exception ex)
                    {
                        MessageBoxUtil.ShowWarning(Resources.ErrorExportingPredefinedCommentPhrase + ": " + comment.Name);
                        Logger.Error("Error exporting: " + comment.Name);
                        Logger.Error(ex);
                    }
                }
            }

            if (IsExportFacilityChecked)
            {
                try
                {
                    // export the facility info
                    XElement exportFacility = new XElement("ExportedFacilities");
                    xmlDocument.Root.Add(exportFacility);

                    // The facility is a single entry, so there is no loop; the facility object was
                    // fetched at the start of ExportData.
                    XmlSerializer facilitySerializer = new XmlSerializer("ExportedFacility");
                    XElement facilityXml = new XElement("ExportedFacility");

                    facility.Serialize(facilitySerializer);
                    facilityXml.Add(facilitySerializer.XElement);
                    exportFacility.Add(facilityXml);
                }
                catch (Exception ex)
                {
                    MessageBoxUtil.ShowWarning(Resources.ErrorExportingFacilityPhrase ?? "");
                    Logger.Error("Error exporting: " + Resources.ErrorExportingFacilityPhrase);
                    Logger.Error(ex);
                }
            }

            // save the main document to the template repository so it can be exported
            var filename = Path.GetFileNameWithoutExtension(exportFilePathProperty.Value);
            string xmlFilePath = Path.Combine(Path.GetDirectoryName(exportFilePathProperty.Value), filename + ".xml");
            // The XML is written beside the target with the same base name and .xml, so
            // C:\out\data.zip gives C:\out\data.xml; the file is then added at the archive root,
            // the zip is saved to the chosen path and the XML file is deleted. An exception in
            // these steps propagates to ExportTasks.
            templateRepository.SaveDocumentToFile(xmlDocument, xmlFilePath);

            // perform the zip operation
            using (ZipFile zipFile = new ZipFile())
            {
                // add the single file
                zipFile.AddFile(xmlFilePath, "");

                // save the zip file containing the template file
                zipFile.Save(exportFilePathProperty.Value);
            }

            // cleanup by deleting file from system
            File.Delete(xmlFilePath);

            // show whisper containing exported items
            StringBuilder resultMessage = new StringBuilder(Environment.NewLine);

            // Helper function to append text to whisper message.
            Action<StringBuilder, string> AppendWhisperText = (StringBuilder stringbuilder, string msg) =>
            {
                // Each appended message ends with a newline; the examiner, reliability and
                // facility lines pass an extra newline, which adds a blank line after each of
                // them.
                stringbuilder.Append(msg);
                stringbuilder.Append(Environment.NewLine);
            };

            // The summary whisper and the log line appear only when templates were exported; the
            // other flags only add lines to that summary. Example: Comments alone exports data but
            // shows no summary whisper.
            if (IsExportTemplatesChecked)
            {
                AppendWhisperText(resultMessage, Resources.TemplatesExportedPhrase);
                if (IsExportCommentsChecked)
                {
                    AppendWhisperText(resultMessage, Resources.PredefinedCommentsExportedPhrase);
                }
                if (IsExportLocationsChecked)
                {
                    AppendWhisperText(resultMessage, Resources.LocationsExportedPhrase);
                }
                if (IsExportPhysiciansChecked)
                {
                    AppendWhisperText(resultMessage, Resources.PhysiciansExportedPhrase);
                }
                if (IsExportExaminersChecked)
                {
                    AppendWhisperText(resultMessage, Resources.ExaminersExportedPhrase + Environment.NewLine);
                }
                if (IsExportReliabilitiesChecked)
                {
                    AppendWhisperText(resultMessage, Resources.ReliabilitiesExportedPhrase + Environment.NewLine);
                }
                if (IsExportFacilityChecked)
                {
                    AppendWhisperText(resultMessage, Resources.FacilityExportedPhrase + Environment.NewLine);
                }

                WhisperUtil.ShowWhisper(resultMessage.ToString(), 2.5, 2);
                // Counts the whole picked list, including any templates skipped or failed above.
                Logger.Info(String.Format("{0} templates exported.", PickedList.Count));
            }
        }

        /// <summary>
        /// Releases the property factory and clears the lists
        /// </summary>
        public override void Dispose()
        {
            // Base disposal runs first, then the property factory is released and the collections
            // are emptied.
            base.Dispose();

            propertyFactory.Dispose();

            // Get rid of all managed selected items
            SelectedItemsAdd.Clear();
            SelectedItemsRemove.Clear();
            choiceList.Clear();
        }
    }
}
