/*
 * Drives a WPF dialog that assigns batch test batteries, taken from one of three batch data
 * managers, to patients and saves them into patient sessions. Batteries start in the unassigned
 * collection. Dropping a selection onto a patient moves it into that patient's AssignedTests and
 * the assigned collection, while a copy built beforehand is kept in assignedTestsDictionary so
 * Unassign can put it back. Changing SearchTerm filters allPatients into SearchedPatients through
 * the MyPropertyChanged hook. Save writes each patient's assigned batteries through the
 * repository, deletes the imported batch data on success and sets CompletionStatus; Cancel
 * discards the stored copies and sets it too.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Services;
using ValbeLia.IxtadorSuite.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Source.Views;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Ixtador.Wpf.Services;
using NLog;
using Telerik.Windows.Diagrams.Core;

namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests
{
    /// <summary>
    /// View model behind the batch assignment dialog; its routed commands are static and shared,
    /// while the command handlers, patient list and assignment state belong to each instance.
    /// </summary>
    public class BatchTestBatteriesViewModel : ViewModel, IBatchTestsViewModel
    {
        #region Logging

        #region Private Fields

        private static readonly Type ClassType;
        /// <summary>
        /// Used to record a patient whose assigned tests failed to save.
        /// </summary>
        private static readonly Logger Logger;

        #endregion

        #endregion

        #region Delegates

        /// <summary>
        /// Predicate that is true for null or for an object whose ToString returns null or an empty
        /// string.
        /// </summary>
        public static readonly Func<object, bool> IsEmpty;

        #endregion

        #region Creation

        static BatchTestBatteriesViewModel()
        {
            // The property names are computed once here and used by the property factory in the
            // instance constructor and by OnMyPropertyChanged to recognise SearchTerm changes.
            SearchTermPropertyName = GetPropertyName(x => x.SearchTerm);
            SearchedPatientsPropertyName = GetPropertyName(x => x.SearchedPatients);
            SelectedPatientPropertyName = GetPropertyName(x => x.SelectedPatient);
            SelectedUnassignedTestsPropertyName = GetPropertyName(x => x.SelectedUnassignedTests);
            SearchResultVisibilityPropertyName = GetPropertyName(x => x.SearchResultVisibility);

            CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);

            IsEmpty = o => o == null || string.IsNullOrEmpty(o.ToString());
            // ClassType must be set before the command creation below, since every routed command
            // is registered against it.
            ClassType = typeof(BatchTestBatteriesViewModel);
            Logger = LogManager.GetCurrentClassLogger();
            ClearCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Clear");

            NewPatientCommand = GuiUtil.CreateRoutedUICommand(ClassType, "NewPatient");
            SaveCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Save");
            CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");

            DeleteCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Delete");
            UnassignCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Unassign");
        }

        /// <summary>
        /// Builds the patient list, the notifying properties and the batch source, then seeds the
        /// unassigned list from the chosen manager.
        /// </summary>
        public BatchTestBatteriesViewModel(TestFamily testFamily)
        {
            TestFamily = testFamily;

            RegisterClassCommandBinding(ClassType, ClearCommand, ClearExecuted);

            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, SaveCommand, SaveExecuted, CanSaveExecute);
            RegisterClassCommandBinding(ClassType, NewPatientCommand, NewPatientExecuted, CanNewPatientExecute);
            RegisterClassCommandBinding(ClassType, DeleteCommand, DeleteExecuted, CanDeleteExecute);
            RegisterClassCommandBinding(ClassType, UnassignCommand, UnassignExecuted, CanUnassignExecute);

            var mainOffice = MainOffice.Instance;
            patientRepository = mainOffice.Repository;
            patientEditService = new PatientEditService { PatientRepository = patientRepository };

            // With a repository that can save new patients, every stored patient is searchable;
            // otherwise the list holds only the patient currently loaded in the main office.
            allPatients = patientRepository.CanSaveNewPatient
                ? patientRepository.PatientDemographics.Select(patient => new PatientBatchTestBatteriesViewModel(patient))
                    .ToList()
                : [new PatientBatchTestBatteriesViewModel(mainOffice.Patient)];

            // In search mode the result list starts empty and fills as the user types; without a
            // repository the single patient is shown at once.
            var firstPatients = patientRepository.CanSaveNewPatient
                ? []
                : new List<PatientBatchTestBatteriesViewModel>(allPatients);

            // Each property created here reports its changes through OnPropertyChangedEvent; the
            // out fields are read by the wrapper properties below.
            propertyFactory = new PropertyFactory<BatchTestBatteriesViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(SearchTermPropertyName, out searchTermProperty, string.Empty);
            propertyFactory.CreateProperty(SearchedPatientsPropertyName, out searchedPatientsProperty, firstPatients);
            propertyFactory.CreateProperty(SelectedPatientPropertyName, out selectedPatientProperty);
            propertyFactory.CreateProperty(SelectedUnassignedTestsPropertyName,
                out selectedUnassignedTestProperty, []);
            propertyFactory.CreateProperty(SearchResultVisibilityPropertyName,
                out searchResultVisibilityProperty, Visibility.Collapsed);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);

            UnassignedBatchTestBatteries = [];
            AssignedBatchTestBatteries = [];

            // Holds, per patient, the pre-assignment copies that Unassign restores.
            assignedTestsDictionary = [];

            if (TestFamily != null)
            {
                // Tympanometry batches come from the Allegro manager and OAE batches from the Corti
                // manager. Every other family, and a null family, use the AMTAS manager.
                batchDataManager = TestFamily.Equals(TestFamily.Tympanometry)
                    ? AllegroBatchDataManager.Instance
                    : TestFamily.Equals(TestFamily.OAE)
                    ? CortiBatchDataManager.Instance
                    : AmtasBatchDataManager.Instance;
            }
            else
            {
                batchDataManager = AmtasBatchDataManager.Instance;
            }

            // Subscribed before any loading so batteries reported later by the manager also reach
            // the unassigned list.
            batchDataManager.BatchTestBatteryAdded += OnBatchTestBatteryAdded;

            // Only the tympanometry manager is asked to load its batch data here; the other
            // managers are read as they are.
            if (Equals(TestFamily, TestFamily.Tympanometry))
            {
                AllegroBatchDataManager.Instance.LoadBatchData();
            }

            // Seeds the unassigned list with the batteries the manager already holds; an empty
            // dictionary adds nothing.
            OnBatchTestBatteryAdded(batchDataManager.BatchTestBatteries);

            // Hooked up after the initial load and before SearchTerm is assigned below, so
            // OnMyPropertyChanged can react to that assignment by running UpdatePatients.
            MyPropertyChanged += OnMyPropertyChanged;

            var patient = mainOffice.Patient;

            if (patientRepository.CanSaveNewPatient)
            {
                // set search term to current patient when starting the dialog
                if (patient?.Identifier != null)
                {
                    // Trim drops the trailing spaces left by missing names, for example identifier
                    // "42" with empty names gives "42" rather than "42  ".
                    SearchTerm = $"{patient.Identifier} {patient.LastName} {patient.FirstName}".Trim();
                }
            }
        }

        /// <summary>
        /// Parameterless form; a null family falls back to the default batch data manager.
        /// </summary>
        public BatchTestBatteriesViewModel() : this(null)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The batch data manager is picked from this value only in the constructor, while
        /// UseCurrentSession reads it again at save time.
        /// </summary>
        public TestFamily TestFamily { get; set; }

        public string SearchTerm
        {
            get => searchTermProperty.Value;
            set => searchTermProperty.Value = value;
        }

        /// <summary>
        /// Replaced as a whole list by UpdatePatients and the sort methods, never edited in place
        /// here.
        /// </summary>
        public List<PatientBatchTestBatteriesViewModel> SearchedPatients
        {
            get => searchedPatientsProperty.Value;
            private set => searchedPatientsProperty.Value = value;
        }

        public ObservableCollection<BatchTestBatteryViewModel> UnassignedBatchTestBatteries { get; }

        public ObservableCollection<BatchTestBatteryViewModel> AssignedBatchTestBatteries { get; }

        /// <summary>
        /// The selection that DropTestsToPatient moves; it is read through a snapshot so the source
        /// list is not walked while items move.
        /// </summary>
        public List<BatchTestBatteryViewModel> SelectedUnassignedTests
        {
            get => selectedUnassignedTestProperty.Value;
            set => selectedUnassignedTestProperty.Value = value;
        }

        public PatientBatchTestBatteriesViewModel SelectedPatient
        {
            get => selectedPatientProperty.Value;
            set => selectedPatientProperty.Value = value;
        }

        /// <summary>
        /// The column sets come from whichever batch data manager was chosen in the constructor.
        /// </summary>
        public ObservableCollection<BatchDataGridViewColumn> UnassignedColumns => batchDataManager.UnassignedColumns;

        public ObservableCollection<BatchDataGridViewColumn> AssignedColumns => batchDataManager.AssignedColumns;

        /// <summary>
        /// The patient row that a drag is over; DropTestsToPatient does nothing while it is null.
        /// </summary>
        public PatientBatchTestBatteriesViewModel CurrentDraggedOverPatient { get; set; }

        public Visibility SearchResultVisibility
        {
            get => searchResultVisibilityProperty.Value;
            // Shows the "no results" indicator; equal values return early so no change
            // notification is raised for them.
            private set
            {
                if (searchResultVisibilityProperty.Value == value)
                {
                    return;
                }

                searchResultVisibilityProperty.Value = value;
                OnPropertyChangedEvent(this, new PropertyChangedEventArgs("SearchResultVisibility"));
            }
        }

        /// <summary>
        /// Stays unset until Save or Cancel sets it to true.
        /// </summary>
        public bool? CompletionStatus => completionStatusProperty.Value;

        public bool CanSaveNewPatient => patientRepository.CanSaveNewPatient;

        /// <summary>
        /// Reset to false at the start of each save and set to true by DoPostSave when at least one
        /// patient's save succeeds.
        /// </summary>
        public bool AssignmentSaved { get; private set; }

        /// <summary>
        /// Set when a save went to the patient loaded in the main office, together with
        /// CurrentSessionGuid and TestToSet.
        /// </summary>
        public bool CurrentPatientSaved { get; set; }

        public Guid CurrentSessionGuid { get; set; }

        public Test TestToSet { get; set; }

        /// <summary>
        /// A patient created through the new patient dialog while the main office had no patient
        /// with an identifier; kept only while all assignments go to that patient.
        /// </summary>
        public Patient SelectedNewPatient { get; set; }

        #endregion

        #region Commands

        public static readonly RoutedUICommand ClearCommand;

        public static readonly RoutedUICommand SaveCommand;

        public static readonly RoutedUICommand CancelCommand;

        public static readonly RoutedUICommand DeleteCommand;

        #region New Patient

        public static readonly RoutedUICommand NewPatientCommand;

        private void CanDeleteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Acts only on a battery view model that carries a battery; the deletion runs inside the
        /// confirmation callback, so declining leaves the battery in place.
        /// </summary>
        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is not BatchTestBatteryViewModel viewModel ||
                viewModel.TestBattery == null)
            {
                return;
            }

            var batchSpecificDeleteMessage = CreateBatchInstanceSpecificDeleteMessage(viewModel);

            // ask before deleting
            MainOffice.Instance.AskBeforeDoing(() => { DeleteBatchTestBattery(viewModel); },
                Resources.DeleteBatchTestPhrase, batchSpecificDeleteMessage);
        }

        /// <summary>
        /// Chooses the message by comparing the chosen manager with each shared instance by
        /// reference; the OAE manager gets an empty detail text.
        /// </summary>
        private string CreateBatchInstanceSpecificDeleteMessage(BatchTestBatteryViewModel viewModel)
        {
            if (batchDataManager == AllegroBatchDataManager.Instance)
            {
                return CreateAllegroDeleteMessage(viewModel);
            }

            if (batchDataManager == AmtasBatchDataManager.Instance)
            {
                return CreateAmtasDeleteMessage(viewModel);
            }

            return string.Empty;
        }

        private string CreateAllegroDeleteMessage(BatchTestBatteryViewModel viewModel)
        {
            // Lists the test date, patient id, instrument serial number and the two general test
            // attributes under their tympanometry labels.
            return $"{Resources.DeleteBatchTestPhrase}\n\n" +
                   $"{Resources.TestDatePhrase}: {viewModel.TestDate}\n" +
                   $"{Resources.PatientIdPhrase}: {viewModel.PatientId}\n" +
                   $"{Resources.InstrumentSNPhrase}: {viewModel.InstrumentSerialNumber}\n" +
                   $"{Resources.TympDotPhrase}: {viewModel.TestGeneralAttribute1}\n" +
                   $"{Resources.ReflexPhrase}: {viewModel.TestGeneralAttribute2}";
        }

        private string CreateAmtasDeleteMessage(BatchTestBatteryViewModel viewModel)
        {
            return $"{Resources.DeleteBatchTestPhrase}\n\n" +
                   $"{Resources.TestDatePhrase}: {viewModel.TestDate}\n" +
                   $"{Resources.PatientIdPhrase}: {viewModel.PatientId}\n" +
                   $"{Resources.FirstNamePhrase}: {viewModel.PatientFirstName}\n" +
                   $"{Resources.LastNamePhrase}: {viewModel.PatientLastName}";
        }

        /// <summary>
        /// Removes the row first, then asks the manager to delete the stored batch data under the
        /// row's TestName, which is the dictionary key the row was built from.
        /// </summary>
        private void DeleteBatchTestBattery(BatchTestBatteryViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            UnassignedBatchTestBatteries.Remove(viewModel);

            batchDataManager.DeleteBatchData(viewModel.TestName);
        }

        private void ClearExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SearchTerm = string.Empty;
        }

        /// <summary>
        /// Empties every stored copy list and then drops every key, since each list is now empty;
        /// patients' AssignedTests and the two visible collections are left as they are.
        /// </summary>
        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var keysToRemove = new List<IPatientDemographics>();

            foreach (var kvp in assignedTestsDictionary)
            {
                foreach (var viewModel in kvp.Value.ToList())
                {
                    kvp.Value.Remove(viewModel);
                }

                if (!kvp.Value.Any())
                {
                    keysToRemove.Add(kvp.Key);
                }
            }

            foreach (var key in keysToRemove)
            {
                assignedTestsDictionary.Remove(key);
            }

            SelectedNewPatient = null;

            // Setting the status to true signals the dialog's outcome the same way Save does.
            completionStatusProperty.Value = true;
        }

        private void CanSaveExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Only patients holding at least one assigned test are saved; each is saved on its own, so
        /// one failure does not stop the rest.
        /// </summary>
        private void SaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AssignmentSaved = false;

            var assignedPatients = allPatients.Where(viewModel => viewModel.AssignedTests.Any()).ToList();

            foreach (var viewModel in assignedPatients)
            {
                SaveAssignedTests(viewModel);
            }

            // Runs after all patient saves and before the new patient check, which relies on
            // AssignmentSaved set by those saves.
            MainOffice.Instance.SetShelbyAudSession();

            UpdatePropertiesFromSelectedNewPatient(assignedPatients);

            completionStatusProperty.Value = true;
        }

        private void CanNewPatientExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // allow opening just if the patient repository is available 
            // -> changing to a different patient will save current testresults which will change the session hash, 
            // we need to make sure that the test session has been saved before allowing to leave this view
            e.CanExecute = patientRepository?.CanSaveNewPatient == true;
        }

        /// <summary>
        /// A cancelled dialog returns before anything is added; an accepted patient is always added
        /// to the search list even when it is not selected as SelectedNewPatient.
        /// </summary>
        private void NewPatientExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // create a new patient
            patientEditService.Patient = new Patient();

            // show the dialog for the new patient
            if (!patientEditService.ShowDialog())
            {
                return;
            }

            // store created patient
            var patient = patientEditService.Patient;

            // store always
            var patientViewModel = new PatientBatchTestBatteriesViewModel(patient);
            allPatients.Add(patientViewModel);

            // only select the new patient if the main office doesn't have one, this is so you can't switch patients
            if (MainOffice.Instance.Patient == null || MainOffice.Instance.Patient.Identifier == null)
            {
                SelectedNewPatient = patient;
            }

            // this triggers assignment of search results
            SearchTerm = $"{patientViewModel.Id} {patientViewModel.LastName} {patientViewModel.FirstName}".Trim();
        }

        #endregion

        #region Unassign Test

        public static readonly RoutedUICommand UnassignCommand;

        private void CanUnassignExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The removed row is not put back itself; the copy stored when it was dropped takes its
        /// place in the unassigned list.
        /// </summary>
        private void UnassignExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is not BatchTestBatteryViewModel viewModel)
            {
                return;
            }

            // find associated patient
            var patient = allPatients.FirstOrDefault(p => p.Id == viewModel.PatientId);

            // remove it from the patient's list
            patient?.AssignedTests.Remove(viewModel);

            // obviously also get rid of it from the assigned
            AssignedBatchTestBatteries.Remove(viewModel);

            // find the stored copy of the original
            var originalViewModel = GetOriginalViewModel(viewModel);

            // reset and re-add back to 'unassigned'
            UnassignedBatchTestBatteries.Add(originalViewModel);
        }

        /// <summary>
        /// Rebuilds assignedTestsDictionary without every entry whose TestDate equals the given
        /// row's and returns the last such entry; with no match the given row comes back. For
        /// example, a patient holding copies dated d1 and d2 keeps only d1 after d2 is unassigned,
        /// and the d2 copy is returned. Keys whose lists become empty stay with empty collections.
        /// </summary>
        private BatchTestBatteryViewModel GetOriginalViewModel(BatchTestBatteryViewModel assignedBatchTestBatteryViewModel)
        {
            var result = assignedBatchTestBatteryViewModel;

            // create a copy of the assigned tests dictionary
            var dictionaryCopy = new Dictionary<IPatientDemographics, ObservableCollection<BatchTestBatteryViewModel>>();

            // look through all of the assigned tests dictionary values for a matching test battery view model
            foreach (var kvp in assignedTestsDictionary)
            {
                var batteryCollectionCopy = new ObservableCollection<BatchTestBatteryViewModel>();

                foreach (var batteryViewModel in kvp.Value)
                {
                    if (batteryViewModel.TestDate == assignedBatchTestBatteryViewModel.TestDate)
                    {
                        // always set the result with the last instance found
                        result = batteryViewModel; 
                        continue;
                    }
                    
                    batteryCollectionCopy.Add(batteryViewModel);
                }

                dictionaryCopy[kvp.Key] = batteryCollectionCopy;
            }

            // update the original dictionary
            assignedTestsDictionary = dictionaryCopy;

            // return it
            return result;
        }

        /// <summary>
        /// Resolves the patient to save into, picks a session, adds every non-null battery to
        /// sessions, then saves and cleans up through HandlePostSave.
        /// </summary>
        private void SaveAssignedTests(PatientBatchTestBatteriesViewModel viewModel)
        {
            var currentPatient = MainOffice.Instance.Patient;
            var currentSession = MainOffice.Instance.Session;

            var patientId = viewModel.Patient.Identifier;

            // The current patient is matched by identifier and used as the live object; any other
            // patient is fetched from the repository.
            var isCurrentPatient = currentPatient != null && Equals(patientId, currentPatient.Identifier);
            var patient = isCurrentPatient ? currentPatient : patientRepository.Find(patientId);

            // if the existing patient wasn't found, ask to re-create
            if (patient == null)
            {
                // The patient is in the assignment list but the repository no longer finds it, so
                // the user decides whether it is recreated from the view model's data.
                var recreatePatientResult =
                    MessageBoxUtil.ShowQuestion(Resources.RecreatePatientQuestion, MessageBoxButton.YesNo);

                // answering 'no' leaves the tests of this patient unsaved
                if (recreatePatientResult.Equals(MessageBoxResult.No))
                {
                    var fullName = $"{viewModel.Patient.FirstName}".Trim()+ " " + $"{viewModel.LastName}".Trim();
                    MessageBoxUtil.ShowWarning(string.Format(Resources.NoTestAssignmentsSavedPhrase, patientId, fullName));
                    return;
                }

                // re-create the patient to save with!
                var newPatient = new Patient(viewModel.Patient);
                // Saved immediately so the later save in HandlePostSave updates an existing
                // record.
                patientRepository.Save(newPatient, userChanged: false);

                // use this for now
                patient = newPatient;
            }

            // only save the session if the current patient or nothing is loaded
            var suiteSession = GetSaveAssignedTestsSession(currentSession, isCurrentPatient);

            var assignedTests = viewModel.AssignedTests;
            // Rows without a battery are skipped; with none left the loop below does not run but
            // the patient is still saved.
            var testBatteries = assignedTests.Where(model => model.TestBattery != null).Select(model => model.TestBattery)
                .ToList();

            // update patient and suite session references (do the looping in an procedure because if could be different for each instrument)
            foreach (var testBattery in testBatteries)
            {
                suiteSession = UpdatePatientAndSession(suiteSession, testBattery, patient, testBatteries);
            }

            // save the patient and clean up depending on the result
            HandlePostSave(patient, suiteSession, assignedTests, testBatteries, isCurrentPatient);
        }

        /// <summary>
        /// Adds one battery, its session info, a general session info and an RTF-converted clinical
        /// comment to the given session and attaches the session to the patient if it is missing.
        /// For every battery but the last it returns a fresh session, so three batteries end in
        /// three sessions: the first in the session passed in, the other two in new ones. The
        /// returned session is the one holding the last battery.
        /// </summary>
        private static SuiteSession UpdatePatientAndSession(SuiteSession suiteSession, ITestBattery testBattery,
            IPatient patient, IEnumerable<TestBattery<Test>> testBatteries)
        {
            // The second argument tells whether the battery contains any OAE screener test.
            suiteSession.Add((IEnumerable<Test>)testBattery, testBattery.Any(t => t is IxtadorOAEScreener.ModelEntity.OAEScreenerTest));
            suiteSession.Add(testBattery.SessionInfo);
            suiteSession.Add(new GeneralSessionInfo());

            // rtf comments are encoded
            suiteSession.Add(new ClinicalSessionInfo { Comments = StringUtil.PlainTextToRtf(testBattery.SessionInfo.Comments) });

            // make sure the patient contains at least the single session
            if (!patient.Sessions.Contains(suiteSession))
            {
                patient.Add(suiteSession);
            }

            // Compared by reference, so the session switch is skipped only after the last battery
            // object in the list.
            if (!ReferenceEquals(testBattery, testBatteries.Last()))
            {
                suiteSession = SessionUtil.CreateSession(null);
            }

            return suiteSession;
        }

        /// <summary>
        /// Uses the main office's save for the current patient and a direct repository save
        /// otherwise; only on success are the batch data deleted and the saved flags set.
        /// </summary>
        private void HandlePostSave(Patient patient, SuiteSession suiteSession, ObservableCollection<BatchTestBatteryViewModel> assignedTests,
            List<TestBattery<Test>> testBatteries, bool isCurrentPatient)
        {
            // save or not
            if (isCurrentPatient
                    ? MainOffice.Instance.SavePatient()
                    : MainOffice.Instance.Repository.Save(patient, userChanged: false))
            {
                // clear the assigned view model or else - might save the same test multiple times
                DoPostSave(isCurrentPatient, patient, suiteSession, assignedTests);
            }
            else
            {
                RemoveAssignedTests(patient, suiteSession, testBatteries);

                Logger.Error($"{Resources.FailedToSaveAssignedTestsToPatientPhrase} {patient.Identifier}, {patient.LastName}");
            }
        }

        /// <summary>
        /// Takes the batteries back out of every session of the patient and removes sessions left
        /// empty, keeping the one whose EntityId matches the last session used.
        /// </summary>
        private void RemoveAssignedTests(Patient patient, SuiteSession suiteSession, List<TestBattery<Test>> testBatteries)
        {
            // remove tests in sessions that aren't the current session - because those tests would be saved again
            foreach (var session in patient.Sessions.ToList())
            {
                foreach (var testBattery in testBatteries)
                {
                    session.Remove(testBattery);
                }

                // remove any sessions besides the suite session that have no tests
                if (session.EntityId != suiteSession.EntityId && !session.Tests.Any())
                {
                    patient.Remove(new List<Session> { session });
                }
            }
        }

        /// <summary>
        /// Starts with a new session and switches to the current one only when UseCurrentSession
        /// allows it.
        /// </summary>
        private SuiteSession GetSaveAssignedTestsSession(SuiteSession currentSession, bool isCurrentPatient)
        {
            // the session to save assigned test to
            var suiteSession = new SuiteSession();
            if (UseCurrentSession(currentSession, isCurrentPatient))
            {
                suiteSession = currentSession;
            }

            return suiteSession;
        }

        /// <summary>
        /// The current session is reused only for the loaded patient and only when it is unlocked,
        /// neither merged nor a compare session, and free of tests of the kind the batch would add.
        /// For example, a non-tympanometry batch with one sound audiometry test already in the
        /// session gets a new session.
        /// </summary>
        private bool UseCurrentSession(SuiteSession currentSession, bool isCurrentPatient)
        {
            var soundAudiometryTests = currentSession?.FindTests<SoundAudiometry>();
            var amtasScreeningTests = currentSession?.FindTests<AudiometryClassification>(x => x.AmtasScreening != null);
            var noiseMonitoringTests = currentSession?.FindTests<NoiseMonitoring>();
            var diagnosticTympanometryTests = currentSession?.FindTests<DiagnosticTympanometry>();

            // only save the session if the current patient or nothing is loaded
            if (Equals(TestFamily, TestFamily.Tympanometry))
            {
                return isCurrentPatient &&
                       currentSession != null &&
                       !currentSession.IsLocked &&
                       !currentSession.IsMergedSession &&
                       !currentSession.IsCompareSession &&
                       diagnosticTympanometryTests.Count == 0;
            }

            // The null check on the session comes before the Count reads, so short-circuiting
            // keeps the null lists from the null-conditional calls above from being read.
            return isCurrentPatient &&
                   currentSession != null &&
                   !currentSession.IsLocked &&
                   !currentSession.IsMergedSession &&
                   !currentSession.IsCompareSession &&
                   soundAudiometryTests.Count == 0 &&
                   amtasScreeningTests.Count == 0 && 
                   noiseMonitoringTests.Count == 0;
        }

        /// <summary>
        /// Records where the saved tests landed for the current patient and deletes the batch data
        /// of every saved battery so it is not imported again.
        /// </summary>
        private void DoPostSave(bool isCurrentPatient, Patient patient, SuiteSession session, ObservableCollection<BatchTestBatteryViewModel> assignedTests)
        {
            AssignmentSaved = true;

            // check to notify that the MainOffice's patient test was saved
            if (isCurrentPatient)
            {
                // notify to load the current patient/session/test
                CurrentPatientSaved = true;
                CurrentSessionGuid = session.EntityId;
                TestToSet = session.Tests.FirstOrDefault();

                // The saved patient, session and first test are loaded into the main office only
                // when it has no session yet.
                if (MainOffice.Instance.Session == null && TestToSet != null)
                {
                    var testFamily = MainOffice.GetTestFamily(TestToSet);
                    MainOffice.Instance.SetPatientAndSessionAndTest(patient, CurrentSessionGuid, TestToSet.EntityId,
                        testFamily, false);
                }
            }

            foreach (var viewModel in assignedTests.Where(model => model.TestBattery != null).ToList())
            {
                batchDataManager.DeleteBatchData(viewModel.TestName);
            }
        }

        /// <summary>
        /// Keeps SelectedNewPatient only when all assignments of this save went to that one
        /// patient; for example, assigning to the new patient and to one other clears it. After a
        /// successful save the patient is reloaded from the repository and its first session and
        /// test are recorded for later saves.
        /// </summary>
        private void UpdatePropertiesFromSelectedNewPatient(List<PatientBatchTestBatteriesViewModel> assignedPatients)
        {
            // protection from trying to assign more than one test, which would re-save already saved tests
            if (SelectedNewPatient != null && assignedPatients.Any())
            {
                if (assignedPatients.Count > 1 || !Equals(assignedPatients[0].Patient.Identifier, SelectedNewPatient.Identifier))
                {
                    SelectedNewPatient = null;
                }
            }

            // save to new patient by resetting the selected one with the new data so next save doesn't add it twice, see above
            if (!AssignmentSaved || SelectedNewPatient == null)
            {
                return;
            }

            // Reloaded so later saves work on the stored state, including the session just
            // created.
            var newPatient = patientRepository.Find(SelectedNewPatient.Identifier);
            var newSession = newPatient.Sessions.FirstOrDefault();

            // Without a session the previous values stay as they are.
            if (newSession == null)
            {
                return;
            }

            // reset the new patient/session/test again (for subsequent saves)
            SelectedNewPatient = newPatient;
            CurrentSessionGuid = newSession.EntityId;
            TestToSet = newSession.Tests.FirstOrDefault();
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Moves the selected unassigned rows onto the patient under the drag; it does nothing
        /// without a target or a selection.
        /// </summary>
        public void DropTestsToPatient()
        {
            if (CurrentDraggedOverPatient == null || !SelectedUnassignedTests.Any())
            {
                return;
            }

            // create a copy of the list of selected items
            var selectedUnassignedTestsCopy = SelectedUnassignedTests.ToList();

            // add the selected tests to the patient's assigned tests
            CurrentDraggedOverPatient.AssignedTests.AddRange(selectedUnassignedTestsCopy);

            // store a copy of the original batch test battery the way it was before
            StoreOriginalViewModel(selectedUnassignedTestsCopy);

            // remove from unassigned tests
            selectedUnassignedTestsCopy.ForEach(t =>
            {
                UnassignedBatchTestBatteries.Remove(t);

                // update the test battery with current patient view model data
                t.PatientId = CurrentDraggedOverPatient.Id;
                t.PatientLastName = CurrentDraggedOverPatient.LastName;
                t.PatientFirstName = CurrentDraggedOverPatient.FirstName;
                t.PatientBirthdate = CurrentDraggedOverPatient.Birthdate;
                // A missing gender is shown as an empty string.
                t.PatientGender = CurrentDraggedOverPatient.Gender != null ? CurrentDraggedOverPatient.Gender.ToString() : string.Empty;

                // add to associated patient's assigned tests
                AssignedBatchTestBatteries.Add(t);
            });
        }

        /// <summary>
        /// Appends a new view model, built from each row's test name and battery, to the patient's
        /// stored list, creating the list when the patient has none yet.
        /// </summary>
        private void StoreOriginalViewModel(IEnumerable<BatchTestBatteryViewModel> selected)
        {
            var tests = new ObservableCollection<BatchTestBatteryViewModel>();

            if (assignedTestsDictionary.ContainsKey(CurrentDraggedOverPatient.Patient))
            {
                assignedTestsDictionary.TryGetValue(CurrentDraggedOverPatient.Patient, out tests);
            }

            foreach (var originalViewModel in selected)
            {
                var copyViewModel = new BatchTestBatteryViewModel(originalViewModel.TestName, originalViewModel.TestBattery);
                tests?.Add(copyViewModel);
            }

            assignedTestsDictionary[CurrentDraggedOverPatient.Patient] = tests;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each dictionary key becomes the row's TestName, which later names the batch data to
        /// delete.
        /// </summary>
        private void OnBatchTestBatteryAdded(Dictionary<string, TestBattery<Test>> batchTestBatteries)
        {
            if (!batchTestBatteries.Any())
            {
                return;
            }

            foreach (var kvp in batchTestBatteries)
            {
                var viewModel = new BatchTestBatteryViewModel(kvp.Key, kvp.Value);
                UnassignedBatchTestBatteries.Add(viewModel);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Only SearchTerm changes refresh the patient search; all other property changes are
        /// ignored.
        /// </summary>
        private void OnMyPropertyChanged(string propertyName)
        {
            if (propertyName != SearchTermPropertyName)
            {
                return;
            }

            UpdatePatients();
        }

        /// <summary>
        /// Splits SearchTerm on spaces, dropping empty pieces, and keeps the patients that
        /// PatientSearchUtil matches against those pieces; for example "42  ab" gives the terms
        /// "42" and "ab".
        /// </summary>
        private void UpdatePatients()
        {
            var searchTerms = SearchTerm.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // An empty search term yields an empty list, not every patient.
            var result = string.IsNullOrEmpty(SearchTerm)
                ? new List<PatientBatchTestBatteriesViewModel>()
                : allPatients.FindAll(vm => PatientSearchUtil.MatchPredicate(vm.Patient, searchTerms));

            // Two or more hits are ordered by last name, then first name.
            if (result.Count >= 2)
            {
                result.Sort((x, y) => CompareByLastNameFirstName(x.Patient, y.Patient));
            }

            SearchedPatients = result;
            // The "no results" indicator is visible only when a non-empty term found nothing.
            SearchResultVisibility = string.IsNullOrEmpty(SearchTerm) || SearchedPatients.Count > 0
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        /// <summary>
        /// Orders by last name, then first name, both compared with the current culture and
        /// ignoring case. A null first argument always sorts first, a null second one after a
        /// non-null first. For example, "Ash, Bo" against "ash, Al" ties on the last name and then
        /// sorts after it because "Bo" follows "Al".
        /// </summary>
        internal static int CompareByLastNameFirstName(IPatientDemographics x, IPatientDemographics y)
        {
            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // sort by LastName (ignoring case)
            var lastNameCompareTo = string.Compare(x.LastName, y.LastName, StringComparison.CurrentCultureIgnoreCase);

            // on equal last names compare the first names, ignoring case
            if (lastNameCompareTo == 0)
            {
                lastNameCompareTo = string.Compare(x.FirstName, y.FirstName,
                    StringComparison.CurrentCultureIgnoreCase);
            }

            return lastNameCompareTo;
        }

        /// <summary>
        /// Fewer than two patients need no ordering, so the list is left untouched.
        /// </summary>
        internal void SortSearchedPatients(string sortBy, ListSortDirection listSortDirection)
        {
            // shortcut no sorting necessary
            if (SearchedPatients.Count < 2)
            {
                return;
            }

            if (listSortDirection == ListSortDirection.Ascending)
            {
                SortSearchedPatientsAscending(sortBy);
            }
            else
            {
                SortSearchedPatientsDescending(sortBy);
            }
        }

        /// <summary>
        /// Maps the column name to an ascending order on the matching patient property using that
        /// property's default comparer.
        /// </summary>
        private void SortSearchedPatientsAscending(string sortBy)
        {
            IOrderedEnumerable<PatientBatchTestBatteriesViewModel> result = null;

            if (Equals(sortBy, BirthdateColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.Birthdate
                         select p;
            }
            else if (Equals(sortBy, FirstNameColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.FirstName
                         select p;
            }
            else if (Equals(sortBy, GenderColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.Gender
                         select p;
            }
            else if (Equals(sortBy, IdColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.Id
                         select p;
            }
            else if (Equals(sortBy, LastNameColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.LastName
                         select p;
            }

            // The ordered result is materialised into a new list so the property setter sees a new
            // value.
            SearchedPatients = result?.ToList();
        }

        /// <summary>
        /// Same mapping as the ascending version, with each order reversed.
        /// </summary>
        private void SortSearchedPatientsDescending(string sortBy)
        {
            IOrderedEnumerable<PatientBatchTestBatteriesViewModel> result = null;

            if (Equals(sortBy, BirthdateColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.Birthdate descending
                         select p;
            }
            else if (Equals(sortBy, FirstNameColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.FirstName descending
                         select p;
            }
            else if (Equals(sortBy, GenderColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.Gender descending
                         select p;
            }
            else if (Equals(sortBy, IdColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.Id descending
                         select p;
            }
            else if (Equals(sortBy, LastNameColumnName))
            {
                result = from p in SearchedPatients
                         orderby p.LastName descending
                         select p;
            }

            SearchedPatients = result?.ToList();
        }

        /// <summary>
        /// Reads the property name from the lambda so the static fields follow renames of the
        /// properties.
        /// </summary>
        private static string GetPropertyName(Expression<Func<BatchTestBatteriesViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region Propertynames

        public static readonly string SearchTermPropertyName;
        public static readonly string SearchedPatientsPropertyName;
        public static readonly string SelectedPatientPropertyName;
        public static readonly string SelectedUnassignedTestsPropertyName;
        public static readonly string SearchResultVisibilityPropertyName;

        public static readonly string CompletionStatusPropertyName;

        #endregion

        #region Private Fields

        private readonly List<PatientBatchTestBatteriesViewModel> allPatients;
        /// <summary>
        /// Not readonly because GetOriginalViewModel replaces the whole dictionary with a rebuilt
        /// one.
        /// </summary>
        private Dictionary<IPatientDemographics, ObservableCollection<BatchTestBatteryViewModel>> assignedTestsDictionary;

        private readonly IPatientRepository<Patient> patientRepository;
        private readonly PatientEditService patientEditService;

        private readonly IBatchDataManager batchDataManager;

        private readonly PropertyFactory<BatchTestBatteriesViewModel> propertyFactory;

        private readonly Property<List<PatientBatchTestBatteriesViewModel>> searchedPatientsProperty;
        private readonly Property<PatientBatchTestBatteriesViewModel> selectedPatientProperty;
        private readonly Property<List<BatchTestBatteryViewModel>> selectedUnassignedTestProperty;
        private readonly Property<string> searchTermProperty;
        private readonly Property<Visibility> searchResultVisibilityProperty;

        private readonly Property<bool?> completionStatusProperty;

        /// <summary>
        /// These names must match the sortBy values passed to SortSearchedPatients; other values
        /// select no ordering.
        /// </summary>
        private const string BirthdateColumnName = "Birthdate";
        private const string FirstNameColumnName = "FirstName";
        private const string GenderColumnName = "Gender";
        private const string IdColumnName = "Id";
        private const string LastNameColumnName = "LastName";

        #endregion

        #region Disposing

        /// <summary>
        /// Detaches from the batch data manager, which is reached through a static Instance, so it
        /// stops calling into this view model once disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            batchDataManager.BatchTestBatteryAdded -= OnBatchTestBatteryAdded;
            MyPropertyChanged -= OnMyPropertyChanged;

            // Disposes the rows left in the unassigned list and every patient view model, then
            // empties the stored copies and all collections.
            foreach (var testBatteryViewModel in UnassignedBatchTestBatteries)
            {
                testBatteryViewModel.Dispose();
            }
            
            foreach (var patientBatchTestBatteriesViewModel in allPatients)
            {
                patientBatchTestBatteriesViewModel.Dispose();
            }
            
            foreach (var kvp in assignedTestsDictionary)
            {
                kvp.Value.Clear();
            }
            
            assignedTestsDictionary.Clear();

            UnassignedBatchTestBatteries.Clear();
            AssignedBatchTestBatteries.Clear();
            SelectedUnassignedTests.Clear();
        }

        #endregion
    }
}
