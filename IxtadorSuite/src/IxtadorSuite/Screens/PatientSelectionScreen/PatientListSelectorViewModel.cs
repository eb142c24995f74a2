/*
 * Backs a screen where the user moves patients from a searchable list of all repository patients
 * into a selected list. On Ok the selected list is saved as an XML file whose name depends on the
 * chosen patient list type. When the current test family is OAE and an OAE screener is present,
 * the screen switches to a device mode: Ok is hidden, at most 50 names with distinct display names
 * can be collected, and they are sent to the screener or the screener is cleared. allPatients
 * holds every patient once, and Patients (available, filtered by SearchTerm) and SelectedPatients
 * hold the same instances moved between them. Setting CompletionStatus to true or false is how
 * every finishing command ends the screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorOAEScreener.Source.ModelEntity;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using NLog;
using Telerik.Windows.Diagrams.Core;
using Enumerable = System.Linq.Enumerable;
using StringSplitOptions = System.StringSplitOptions;
using TestFamily = ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.TestFamily;
using IOAEScreener =ValbeLia.IxtadorOAEScreener.Model.IOAEScreener;


namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    /// <summary>
    /// The data view of the PatientList screen.
    /// </summary>
    public class PatientListSelectorViewModel : ViewModel
    {
        #region Class Members

        /// <summary>
        /// Command to close the PatientList screen without committing changes to the PatientList screen.
        /// </summary>
        public static readonly RoutedUICommand CancelCommand;

        /// <summary>
        /// Command to close the PatientList screen and commit changes to the PatientList screen.
        /// </summary>
        public static readonly RoutedUICommand OkCommand;

        /// <summary>
        /// Clear PatientList screen search term.
        /// </summary>
        public static readonly RoutedUICommand ClearCommand;

        /// <summary>
        /// Command to add the selected patient.
        /// </summary>
        public static readonly RoutedUICommand AddPatientCommand;

        /// <summary>
        /// Command to remove the selected patient.
        /// </summary>
        public static readonly RoutedUICommand RemovePatientCommand;

        /// <summary>
        /// Command to transfer patients to OAE Screener
        /// </summary>
        public static readonly RoutedUICommand TransferPatientsCommand;

        /// <summary>
        /// Command to clear patients from OAE Screener
        /// </summary>
        public static readonly RoutedUICommand ClearDeviceCommand;


       private static readonly Type ClassType = typeof(PatientListSelectorViewModel);

        /// <summary>
        /// Used only by SavePatientList, which logs any failure to build or write the file instead
        /// of throwing.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Predicate to determine if a string is empty.
        /// </summary>
        public static readonly Func<object, bool> IsEmpty = o => string.IsNullOrEmpty(o == null ? (string) null : o.ToString());

        /// <summary>
        /// Stays null until a command finishes the screen; false from Cancel, true from Ok,
        /// Transfer or ClearDevice.
        /// </summary>
        private readonly Property<bool?> completionStatusProperty;
        private readonly Property<string> searchTermProperty;
        private readonly Property<PatientDemographicsViewModel> selectedPatientProperty;
        private readonly ViewModelProperty<PatientList> selectedPatientListProperty;
        /// <summary>
        /// Holds the current screener; the IsSelectedDeviceEnabled property follows this holder's
        /// IsEnabled, and the device commands read their target from it.
        /// </summary>
        private readonly PrincipalHolder<IDevice> selectedDeviceHolder;
        private readonly PrincipalProperty<IDevice, bool> isSelectedDeviceEnabled;
        private readonly Property<Visibility> okButtonVisibilityProperty;
        private readonly Property<Visibility> cortiCommandsVisibilityProperty;
        private readonly Property<string> selectedPatientsLabelProperty;
        /// <summary>
        /// Built once in the constructor and never refiltered; UpdatePatients rebuilds Patients
        /// from it each time SearchTerm changes.
        /// </summary>
        private List<PatientDemographicsViewModel> allPatients;
        /// <summary>
        /// Limits the device list. AddPatientCanExecute keeps SelectedPatients below this number,
        /// and TransferPatientsExecuted appends one extra unnamed entry, so 49 selected plus that
        /// entry makes 50.
        /// </summary>
        private const int MaxCortiPatients = 50;

        /// <summary>
        /// Name of the SearchTerm property.
        /// </summary>
        public static readonly string SearchTermPropertyName = GetPropertyName(x => x.SearchTerm);

        /// <summary>
        /// Gets the name of the selected PatientDemographics property.
        /// </summary>
        /// <see cref="SelectedPatient"/>
        public static readonly string SelectedPatientPropertyName = GetPropertyName(x => x.SelectedPatient);

        /// <summary>
        /// Gets the name of the CompletionStatus property.
        /// </summary>
        /// <see cref="CompletionStatus"/>
        public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);

        /// <summary>
        /// Property name for the selected PatientList type.
        /// </summary>
        public static readonly string SelectedPatientListPropertyName = "SelectedPatientList";

        /// <summary>
        /// Name of the CortiCommandsVisibility property.
        /// </summary>
        public static readonly string CortiCommandsVisibilityPropertyName = GetPropertyName(x => x.CortiCommandsVisibility);

        /// <summary>
        /// Name of the OkButtonVisibility property.
        /// </summary>
        public static readonly string OkButtonVisibilityPropertyName = GetPropertyName(x => x.OkButtonVisibility);

        /// <summary>
        /// Name of the SelectedPatientsLabel property.
        /// </summary>
        public static readonly string SelectedPatientsLabelPropertyName = GetPropertyName(x => x.SelectedPatientsLabel);

        private readonly ViewModelPropertyFactory<PatientSelectionViewModel> propertyFactory;

        /// <summary>
        /// Ends with a backslash, so SavePatientList appends bare file names to it.
        /// </summary>
        private static readonly string PatientListPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ValbeLia\GalvoTor\PatientList\";

        #endregion Class Members

        #region Constructors

        /// <summary>
        /// Class static constructor.
        /// </summary>
        static PatientListSelectorViewModel()
        {
            CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
            OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
            ClearCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Clear");
            AddPatientCommand = GuiUtil.CreateRoutedUICommand(ClassType, "AddPatient");
            RemovePatientCommand = GuiUtil.CreateRoutedUICommand(ClassType, "RemovePatient");
            // These two commands take their names from resource strings, while the five above use
            // fixed names.
            TransferPatientsCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.TransferPatients);
            ClearDeviceCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.ClearDevice);
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public PatientListSelectorViewModel()
        {
            // Commands with a CanExecute handler are enabled or disabled from the current
            // collections and device state; Cancel, Ok and Clear are always enabled.
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted);
            RegisterClassCommandBinding(ClassType, ClearCommand, ClearExecuted);
            RegisterClassCommandBinding(ClassType, AddPatientCommand, AddPatientExecuted, AddPatientCanExecute);
            RegisterClassCommandBinding(ClassType, RemovePatientCommand, RemovePatientExecuted, RemovePatientCanExecute);
            RegisterClassCommandBinding(ClassType, TransferPatientsCommand, TransferPatientsExecuted, TransferPatientsCanExecute);
            RegisterClassCommandBinding(ClassType, ClearDeviceCommand, ClearDeviceExecuted, ClearDeviceCanExecute);

            propertyFactory = new ViewModelPropertyFactory<PatientSelectionViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(SearchTermPropertyName, out searchTermProperty);
            propertyFactory.CreateProperty(SelectedPatientPropertyName, out selectedPatientProperty);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
            // Offers every PatientList value with AudioStarProList as the default; SavePatientList
            // picks the output file name from the chosen value.
            propertyFactory.CreateProperty(SelectedPatientListPropertyName, string.Empty, "Patient List", out selectedPatientListProperty, Enumeration<PatientList>.Values, PatientList.AudioStarProList);
            propertyFactory.CreateProperty(CortiCommandsVisibilityPropertyName, out cortiCommandsVisibilityProperty, Visibility.Collapsed);
            propertyFactory.CreateProperty(OkButtonVisibilityPropertyName, out okButtonVisibilityProperty, Visibility.Visible);
            propertyFactory.CreateProperty(SelectedPatientsLabelPropertyName, out selectedPatientsLabelProperty, Resources.PatientListPhrase);

            var mainOffice = MainOffice.Instance;            
            Patients = new System.Collections.ObjectModel.ObservableCollection<PatientDemographicsViewModel>();
            SelectedPatients = new System.Collections.ObjectModel.ObservableCollection<PatientDemographicsViewModel>();

            // Only a SearchTerm change is acted on here, and it refilters Patients through
            // UpdatePatients.
            MyPropertyChanged += OnMyPropertyChanged;
            SelectedPatientAdd = new System.Collections.ObjectModel.ObservableCollection<PatientDemographicsViewModel>();
            SelectedPatientRemove = new System.Collections.ObjectModel.ObservableCollection<PatientDemographicsViewModel>();

            PatientIdLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.PatientId).Label;

            selectedDeviceHolder = new PrincipalHolder<IDevice>();
            // Mirrors the principal's IsEnabled as IsSelectedDeviceEnabled; when the principal is
            // replaced or its IsEnabled changes, the notification goes out through
            // OnPropertyChangedEvent.
            new PropertyFactory<PatientListSelectorViewModel, IDevice>(selectedDeviceHolder, OnPropertyChangedEvent)
                .CreateProperty(p => p.IsEnabled, m => m.IsSelectedDeviceEnabled, out isSelectedDeviceEnabled);

            // Must run before CreateSortedPatientList. Setting the device sets CortiPatientList,
            // which decides whether CortiPatientDemographicsViewModel instances are created.
            // AddCortiPatientExecuted and TransferPatientsExecuted cast to that type and would
            // throw on plain instances.
            SelectedDevice = Equals(mainOffice.CurrentTestFamily, TestFamily.OAE) ? mainOffice.OaeScreener as IDevice : null;
            // The constructor and CreateSortedPatientList both assign this field, and both refer
            // to the same list.
            allPatients = CreateSortedPatientList(mainOffice.Repository);
            Patients.AddRange(allPatients);
            SelectedPatientAdd.Clear();
            SelectedPatients.Clear();
            SelectedPatientRemove.Clear();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns the local label for the patient Identifier field.
        /// </summary>
        public string PatientIdLabel { get; private set; }

        /// <summary>
        /// Text label for the patients combo box.
        /// </summary>
        public string SelectedPatientsLabel
        {
            get { return selectedPatientsLabelProperty.Value; }
            private set { selectedPatientsLabelProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the selected PatientDemographics.
        /// </summary>
        public PatientDemographicsViewModel SelectedPatient
        {
            get { return selectedPatientProperty.Value; }
            set { selectedPatientProperty.Value = value; }
        }

        /// <summary>
        /// Flag noting the result of the Ok/Cancel progress to the view.
        /// </summary>
        public bool? CompletionStatus
        {
            get { return completionStatusProperty.Value; }
        }

        /// <summary>
        /// Collection of Patients that match the search criteria.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PatientDemographicsViewModel> Patients
        {
            get;
            private set;
        }

        /// <summary>
        /// Collection of selected Patients that match the search criteria.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PatientDemographicsViewModel> SelectedPatients
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets whether the current selected test family supports patients search
        /// </summary>
        public bool CanSearchPatients
        {
            get { return MainOffice.Instance.Repository.CanSearchPatients; }
        }

        /// <summary>
        /// Gets or sets the search term
        /// </summary>
        public string SearchTerm
        {
            get { return searchTermProperty.Value; }
            set { searchTermProperty.Value = value; }
        }

        /// <summary>
        /// Gets the currently selected PatientList
        /// </summary>
        public ViewModelProperty<PatientList> SelectedPatientList { get { return selectedPatientListProperty; } }

        /// <summary>
        /// Gets or sets whether the current PatientList is a list of Corti patients
        /// </summary>
        public bool CortiPatientList { get; set; }

        /// <summary>
        /// Gets/Sets selected patient to add.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PatientDemographicsViewModel> SelectedPatientAdd { get; set; }

        /// <summary>
        /// Gets/Sets selected patient to remove.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PatientDemographicsViewModel> SelectedPatientRemove { get; set; }

        /// <summary>
        /// Gets whether the current Corti device is enabled or not
        /// </summary>
        public bool IsSelectedDeviceEnabled
        {
            get { return isSelectedDeviceEnabled.Value; }
        }

        /// <summary>
        /// Gets/Sets the current Screener device
        /// </summary>
        public IDevice SelectedDevice
        {
            get { return selectedDeviceHolder.Principal; }
            // Anything that is not an IOAEScreener, including null, becomes null here and puts the
            // screen in normal mode with Ok visible.
            private set { SetCurrentOaeScreener(value as IOAEScreener); }
        }

        /// <summary>
        /// Gets the visibility of the Ok button.
        /// </summary>
        public Visibility OkButtonVisibility
        {
            get { return okButtonVisibilityProperty.Value; }
            private set { okButtonVisibilityProperty.Value = value;}
        }

        /// <summary>
        /// Gets the visibility of the OAE Screener commands.
        /// </summary>
        public Visibility CortiCommandsVisibility
        {
            get { return cortiCommandsVisibilityProperty.Value; }
            private set { cortiCommandsVisibilityProperty.Value = value; }
        }

        /// <summary>
        /// Used to set Corti Command Buttons Visibility according to whether the current list is a Corti patient list.
        /// </summary>
        public Visibility CortiCommandVisibility
        {
            get
            {
                // Reads the CortiPatientList flag on each get, so it always agrees with the last
                // SetCurrentOaeScreener call.
                return CortiPatientList ? Visibility.Visible : Visibility.Collapsed;                
            }
        }

        #endregion Properties

        #region Private Methods

        private void OnMyPropertyChanged(string propertyName)
        {
            if (propertyName == SearchTermPropertyName)
            {
                UpdatePatients();
            }
        }

        /// <summary>
        /// Only a change of the screener's IsEnabled re-runs device selection. That call reapplies
        /// the visibilities and resets the label to the plain device phrase without a count.
        /// </summary>
        private void OnOaeScreenerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == OAEScreener.IsEnabledPropertyName)
            {
                var mainOffice = MainOffice.Instance;
                SelectedDevice = Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.OAE) ? mainOffice.OaeScreener as IDevice : null;
            }
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing is saved on cancel; false tells the view the screen was dismissed.
            completionStatusProperty.Value = false;
        }

        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // An empty selection skips the save entirely, with no file written and no whisper
            // shown.
            if (SelectedPatients.Count > 0)
            {
                if (SavePatientList())
                {
                    //notify when patient list has been saved
                    WhisperUtil.ShowWhisper(Resources.PatientListSavedPhrase, 2.5, 2d);
                }
                else
                {
                    WhisperUtil.ShowWhisper(Resources.ErrorSavingPatientList, 2.5, 2d);
                }
            }

            // Set after either outcome, so the screen closes even when saving failed; the user
            // only sees the error whisper.
            completionStatusProperty.Value = true;
        }
        
        private void AddPatientExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // In device mode the add goes through the duplicate display name checks and label
            // count instead of the plain move below.
            if (CortiPatientList)
            {
                AddCortiPatientExecuted();
                return;
            }

            // The loop iterates a snapshot, so it is unaffected if SelectedPatientAdd changes
            // while items move between lists. Patients already in SelectedPatients are skipped, so
            // nothing is selected twice.
            foreach (var patient in SelectedPatientAdd.ToList().Where(p => !SelectedPatients.Contains(p)))
            {
                SelectedPatients.Add(patient);
                Patients.Remove(patient);
            }
            // Only the receiving list is re-sorted; removing from Patients keeps its existing
            // order.
            SortPatientList(SelectedPatients);
        }

        private void RemovePatientExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only patients that are actually selected are moved back; the Contains check below
            // keeps Patients free of duplicates.
            foreach (var removePatient in SelectedPatientRemove.ToList().Where(p => SelectedPatients.Contains(p)))
            {
                if (!Patients.Contains(removePatient))
                    Patients.Add(removePatient);             
                SelectedPatients.Remove(removePatient);                
            }
            SortPatientList(Patients);

            // In device mode the label carries the count, for example the device phrase followed
            // by "(3)" with three selected, or the phrase alone once the list is empty.
            if (CortiPatientList)
                SelectedPatientsLabel = SelectedPatients.Any() ? string.Format("{0} ({1})", Resources.CortiPatientListPhrase, SelectedPatients.Count) : Resources.CortiPatientListPhrase;
        }

        private void AddPatientCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // In device mode the pending and selected counts together must stay below 50. With 45
            // selected, 4 pending gives 49 and is allowed, while 5 pending gives 50 and is
            // refused. In normal mode any non-empty pending selection is enough.
            e.CanExecute = CortiPatientList ? SelectedPatientAdd.Any() && SelectedPatientAdd.Count + SelectedPatients.Count < MaxCortiPatients :
                SelectedPatientAdd.Any();
        }

        private void RemovePatientCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedPatientRemove.Count > 0;
        }

        private void ClearExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting the value raises the SearchTerm change, and OnMyPropertyChanged then
            // restores the full list through UpdatePatients.
            searchTermProperty.Value = string.Empty;
        }

        private void AddCortiPatientExecuted()
        {
            // The casts rely on CreateSortedPatientList having built
            // CortiPatientDemographicsViewModel instances, which it does while CortiPatientList is
            // true.
            var copy = SelectedPatientAdd.Cast<CortiPatientDemographicsViewModel>().ToList();
            var added = SelectedPatients.Cast<CortiPatientDemographicsViewModel>().ToList();
            // Pending patients whose display name matches an already selected one are set aside as
            // duplicates and never added.
            var duplicates = copy.Where(c => added.Any(a => HasSameDisplayName(a, c))).ToList();

            //Remove the patients already included in the patient list
            duplicates.ForEach(d => copy.Remove(d));

            //Remove all residual duplicates and add the rest to the patient list
            foreach (var item in copy.ToList())
            {
                // Each item is taken out of copy before the check, so it is compared only with the
                // items still after it. With pending B and B2 sharing a display name, B finds B2
                // and becomes a duplicate, then B2 finds nothing left and is added. The last of
                // each same-name group wins.
                copy.Remove(item);
                if (copy.Any(s => HasSameDisplayName(s, item)))
                {
                    duplicates.Add(item);
                    continue;
                }

                SelectedPatients.Add(item);
                Patients.Remove(item);    
            }
            SortPatientList(SelectedPatients);
            // The count includes every patient selected so far, not only the ones just added.
            SelectedPatientsLabel = string.Format("{0} ({1})", Resources.CortiPatientListPhrase, SelectedPatients.Count);

            // The warning lists every rejected patient, both those clashing with the existing
            // selection and those clashing within the pending batch.
            if (duplicates.Any())
            {
                var displayNames = CreateDuplicateDisplayNameMessage(duplicates);
                MainOffice.Instance.ShowWarning(Resources.CortiPatientListPhrase, String.Format(Resources.SameDisplayNameExistMessage, displayNames), null);
            }
            
            copy.Clear();
            added.Clear();
            duplicates.Clear();
        }

        private static string CreateDuplicateDisplayNameMessage(IEnumerable<CortiPatientDemographicsViewModel> duplicates)
        {
            // Starts with a newline so the names begin on their own line within the warning text.
            // An empty input still yields a single newline.
            var sb = new StringBuilder("\n");
            foreach (var patient in duplicates)
            {
                sb.Append(patient.OnDeviceDisplayName);
                sb.Append("\n");
            }
            return sb.ToString();
        }

        private void TransferPatientsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Conditions are checked again here because the command can be invoked without a fresh
            // CanExecute. The device must also implement IOAEControllable, which
            // CortiCommandCanExecute does not check.
            var selectedDevice = selectedDeviceHolder.Principal as IOAEControllable;
            if (selectedDevice == null || !CortiCommandCanExecute() || !SelectedPatients.Any())
                return;

            var patientList = SelectedPatients.Cast<CortiPatientDemographicsViewModel>().Select(patient => patient.DisplayName).ToList();
            // Trims an over-long list to its first 49 names so the appended entry makes 50. For
            // example, 60 names lose 11 from index 49, leaving 49.
            if (patientList.Count > MaxCortiPatients) patientList.RemoveRange(49, patientList.Count - 49);
            // Every transfer ends with one entry whose Identifier1 is the unnamed phrase, added
            // after the patients.
            patientList.Add(new DisplayName { Identifier1 = Resources.UnnamedPhrase }); 
            selectedDevice.TransferPatients(patientList);
            // Marks the screen finished right after the transfer call returns.
            completionStatusProperty.Value = true;
        }

        private void ClearDeviceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The same guard as Transfer, without the patient count check; ClearDeviceCanExecute
            // separately requires an empty selection.
            var selectedDevice = selectedDeviceHolder.Principal as IOAEControllable;
            if (selectedDevice == null || !CortiCommandCanExecute())
                return;

            selectedDevice.ClearDevice();
            completionStatusProperty.Value = true;
        }

        private void TransferPatientsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Transfer needs at least one selected patient and ClearDevice needs none, so at most
            // one of the two is enabled at any time.
            e.CanExecute = CortiCommandCanExecute() && SelectedPatients.Count > 0;
        }

        private void ClearDeviceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CortiCommandCanExecute() && SelectedPatients.Count == 0;
        }

        /// <summary>
        /// Enables or disables the Corti Transfer and Clear Commands.
        /// </summary>
        private bool CortiCommandCanExecute()
        {
            var device = selectedDeviceHolder.Principal;
            // Both the type check and the live IsEnabled value are needed; a disabled screener
            // disables both device commands.
            return device is IOAEScreener && device.IsEnabled;
        }

        /// <summary>
        /// Visibilities, label and CortiPatientList are reapplied on every call, even when the
        /// device is unchanged. Only a real change of device swaps the holder's principal and moves
        /// the IsEnabled listener from the previous device to the new one.
        /// </summary>
        private void SetCurrentOaeScreener(IOAEScreener current)
        {
            var previous = selectedDeviceHolder.Principal as IOAEScreener;
            var cortiDevice = current != null;
            OkButtonVisibility = cortiDevice ? Visibility.Collapsed : Visibility.Visible;
            CortiCommandsVisibility = cortiDevice ? Visibility.Visible : Visibility.Collapsed;
            SelectedPatientsLabel = cortiDevice ? Resources.CortiPatientListPhrase : Resources.PatientListPhrase;         
            CortiPatientList = cortiDevice;

            // Without this check, re-setting the same screener would attach
            // OnOaeScreenerPropertyChanged a second time and each change would be handled twice.
            if (!Equals(previous, current))
            {
                selectedDeviceHolder.Principal = (IDevice)current;
                if (current != null)
                {                 
                    ((INotifyPropertyChanged)current).PropertyChanged += OnOaeScreenerPropertyChanged;
                }

                if (previous != null)
                {
                    ((INotifyPropertyChanged)previous).PropertyChanged -= OnOaeScreenerPropertyChanged;
                }
            }
        }

        public static bool HasSameDisplayName(CortiPatientDemographicsViewModel x, CortiPatientDemographicsViewModel y)
        {
            // Compares only Identifier1 and Identifier2 of DisplayName. Either argument being null
            // gives false, so null entries never count as duplicates.
            return x != null && y != null && x.DisplayName.Identifier1 == y.DisplayName.Identifier1 && x.DisplayName.Identifier2  == y.DisplayName.Identifier2;
        }

        private void UpdatePatients()
        {
            // Patients is cleared and refilled from allPatients, not from its current content, so
            // any earlier filter is discarded.
            Patients.Clear();
            var searchTerm = searchTermProperty.Value;
            if (string.IsNullOrEmpty(searchTerm))
            {
                foreach (var patientDemographics in allPatients)
                {
                    Patients.Add(patientDemographics);
                }
            }
            else
            {
                // Splitting on spaces with empty entries removed means a term of only spaces gives
                // no terms. FindSelectablePatients then returns allPatients in its original order
                // instead of a filtered list.
                var terms = searchTerm.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var selectablePatients = FindSelectablePatients(terms);
                foreach (var patient in selectablePatients)
                {
                    Patients.Add(patient);
                }
            }
        }

        private IEnumerable<PatientDemographicsViewModel> FindSelectablePatients(ICollection<string> searchTerms)
        {
            var matchingPatients = new List<PatientDemographicsViewModel>(allPatients);

            if (searchTerms == null || searchTerms.Count == 0)
            {
                return matchingPatients;
            }

            // Each patient is tested against the whole term collection by
            // PatientSearchUtil.MatchPredicate.
            matchingPatients = matchingPatients.FindAll(x => PatientSearchUtil.MatchPredicate(x.PatientDemographics, searchTerms));

            // Results are ordered by FormattedName then Identifier. allPatients is ordered by last
            // name, first name and identifier, so filtered and unfiltered lists can differ in
            // order.
            IEnumerable<PatientDemographicsViewModel> sortedPatientList =
                matchingPatients.OrderBy(p => p.FormattedName).ThenBy(p => p.PatientDemographics.Identifier);
 
            return sortedPatientList;
        }

        private bool SavePatientList()
        {
            try
            {
                var patientList = new XmlPatientList();

                // Only the selected patients are written, in their current sorted order.
                foreach (var p in SelectedPatients)
                    patientList.AddPatient(p.PatientDemographics);

                var xmlDoc = patientList.Serialize();

                if (!System.IO.Directory.Exists(PatientListPath))
                    System.IO.Directory.CreateDirectory(PatientListPath);

                var path = string.Empty;

                // Each PatientList value maps to its own fixed file name inside PatientListPath,
                // so saving again for the same list replaces the earlier file.
                if (SelectedPatientList.Value.Equals(PatientList.AudioStarProList))
                    path = PatientListPath + "AudioStarPatientList.xml";
                else if (SelectedPatientList.Value.Equals(PatientList.TympStarProList))
                    path = PatientListPath + "TympStarPatientList.xml";
                else if (SelectedPatientList.Value.Equals(PatientList.PelloList))
                    path = PatientListPath + "PelloPatientList.xml";

                xmlDoc.Save(path);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from building, serialising, creating the folder or saving ends
                // here and is reported to OkExecuted as false.
                Logger.Error(ex);
                return false;
            }
        }

        private static string GetPropertyName(Expression<Func<PatientListSelectorViewModel, object>> propertyExpression)
        {
            // Turns a lambda such as x => x.SearchTerm into the property name, which gives the
            // static name fields their values.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private List<PatientDemographicsViewModel> CreateSortedPatientList(IPatientRepository<Patient> patientRepository)
        {
            // Assigns the field as well as returning it. Null entries from the repository are
            // dropped, and the element type depends on CortiPatientList at the time of the call.
            allPatients = new List<PatientDemographicsViewModel>();

            foreach (var patientDemographics in patientRepository.PatientDemographics
                .Where(patientDemographics => patientDemographics != null)
                .OrderBy(p => p.LastName)
                .ThenBy(p => p.FirstName)
                .ThenBy(p => p.Identifier))            
            {
                allPatients.Add(CortiPatientList ? new CortiPatientDemographicsViewModel(patientDemographics) : new PatientDemographicsViewModel(patientDemographics));
            }

            return allPatients;
        }

        private static void SortPatientList(ICollection<PatientDemographicsViewModel> patientList)
        {
            // Sorts in place by copying, clearing and refilling. The same ObservableCollection
            // instance stays bound while its items take the new order.
            var patientListCopy = patientList.ToList();
            patientList.Clear();
            var sortedPatientList = patientListCopy.OrderBy(p => p.FormattedName).ThenBy(p => p.PatientDemographics.Identifier);
            patientList.AddRange(sortedPatientList);
        }

        #endregion Private Methods

        #region Colse Support

        /// <summary>
        /// Dispose of resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            // Removing the handlers keeps this instance from being called after disposal by the
            // base property events or by a screener that outlives the screen.
            MyPropertyChanged -= OnMyPropertyChanged;
            // The screener is read from the holder before the holder is disposed, because its
            // listener must be detached first.
            var screener = selectedDeviceHolder.Principal as INotifyPropertyChanged;
            if (screener != null)
                screener.PropertyChanged -= OnOaeScreenerPropertyChanged;
            selectedDeviceHolder.Dispose();
            isSelectedDeviceEnabled.Dispose();
            isSelectedDeviceEnabled.PropertyChanged -= OnPropertyChangedEvent;
            // Only the lists are emptied; SelectedPatients keeps its items.
            allPatients.Clear();
            Patients.Clear();
        }

        #endregion Colse Support
    }
}
