using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Util;
using ValbeLia.IxtadorSuiteCore.Source.Views;

namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests
{
    /// <summary>
    /// The view model of the older batch screen (BatchTestsView): the unassigned tests of one
    /// batch data manager, one row a test, and the searched patients they are dropped onto.
    /// </summary>
    public class BatchTestsViewModel : ViewModel
    {
        #region Creation

        public BatchTestsViewModel(IBatchDataManager batchDataManager)
        {
            this.batchDataManager = batchDataManager;

            var mainOffice = MainOffice.Instance;
            var patientRepository = mainOffice.Repository;

            // As in the battery screen: every stored patient can be searched when the repository
            // stores new patients; otherwise the main office's patient is the only one, listed at once.
            allPatients = patientRepository.CanSaveNewPatient
                ? patientRepository.PatientDemographics.Select(patient => new PatientBatchTestsViewModel(patient)).ToList()
                : [new PatientBatchTestsViewModel(mainOffice.Patient)];

            propertyFactory = new PropertyFactory<BatchTestsViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(TypeUtil.GetPropertyName<BatchTestsViewModel>(x => x.SearchTerm), out searchTermProperty, string.Empty);
            propertyFactory.CreateProperty(TypeUtil.GetPropertyName<BatchTestsViewModel>(x => x.SearchedPatients), out searchedPatientsProperty,
                patientRepository.CanSaveNewPatient ? [] : new List<PatientBatchTestsViewModel>(allPatients));
            propertyFactory.CreateProperty(TypeUtil.GetPropertyName<BatchTestsViewModel>(x => x.SelectedPatient), out selectedPatientProperty);

            // Tests announced while the screen is open join the list, after those already held.
            batchDataManager.BatchTestBatteryAdded += OnBatchTestBatteryAdded;
            OnBatchTestBatteryAdded(batchDataManager.BatchTestBatteries);

            MyPropertyChanged += OnMyPropertyChanged;
        }

        #endregion

        #region Properties

        public string SearchTerm
        {
            get => searchTermProperty.Value;
            set => searchTermProperty.Value = value;
        }

        public List<PatientBatchTestsViewModel> SearchedPatients
        {
            get => searchedPatientsProperty.Value;
            private set => searchedPatientsProperty.Value = value;
        }

        public PatientBatchTestsViewModel SelectedPatient
        {
            get => selectedPatientProperty.Value;
            set => selectedPatientProperty.Value = value;
        }

        public PatientBatchTestsViewModel CurrentDraggedOverPatient { get; set; }

        public ObservableCollection<BatchTestViewModel> UnassignedTests { get; } = [];

        /// <summary>
        /// Every test dropped onto a patient while the screen is open, whichever the patient.
        /// </summary>
        public ObservableCollection<BatchTestViewModel> AssignedTests { get; } = [];

        public List<BatchTestViewModel> SelectedUnassignedTests { get; set; } = [];

        public ObservableCollection<BatchDataGridViewColumn> UnassignedColumns => batchDataManager.UnassignedColumns;

        public ObservableCollection<BatchDataGridViewColumn> AssignedColumns => batchDataManager.AssignedColumns;

        #endregion

        #region Methods

        /// <summary>
        /// Moves the selected unassigned tests to the dragged-over patient's assigned tests and
        /// writes that patient's identifier and last name onto them.
        /// </summary>
        public void DropTestsToPatient()
        {
            if (CurrentDraggedOverPatient == null || !SelectedUnassignedTests.Any())
            {
                return;
            }

            foreach (var test in SelectedUnassignedTests.ToList())
            {
                UnassignedTests.Remove(test);

                test.PatientId = CurrentDraggedOverPatient.Id;
                test.PatientLastName = CurrentDraggedOverPatient.LastName;

                CurrentDraggedOverPatient.AssignedTests.Add(test);
                AssignedTests.Add(test);
            }
        }

        /// <summary>
        /// Orders the searched patients by one of the patient columns; another name leaves them as
        /// they are.
        /// </summary>
        internal void SortSearchedPatients(string sortBy, ListSortDirection listSortDirection)
        {
            Func<PatientBatchTestsViewModel, object> key = sortBy switch
            {
                nameof(PatientBatchTestsViewModel.LastName) => p => p.LastName,
                nameof(PatientBatchTestsViewModel.FirstName) => p => p.FirstName,
                nameof(PatientBatchTestsViewModel.Birthdate) => p => p.Birthdate,
                nameof(PatientBatchTestsViewModel.Id) => p => p.Id,
                _ => null
            };

            if (key == null || SearchedPatients.Count < 2)
            {
                return;
            }

            SearchedPatients = (listSortDirection == ListSortDirection.Ascending
                ? SearchedPatients.OrderBy(key)
                : SearchedPatients.OrderByDescending(key)).ToList();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each test of each battery becomes one unassigned row.
        /// </summary>
        private void OnBatchTestBatteryAdded(Dictionary<string, TestBattery<Test>> batchTestBatteries)
        {
            foreach (var test in batchTestBatteries.Values.SelectMany(battery => battery))
            {
                UnassignedTests.Add(new BatchTestViewModel(test));
            }
        }

        private void OnMyPropertyChanged(string propertyName)
        {
            if (propertyName != nameof(SearchTerm))
            {
                return;
            }

            // Each word of the term must start a different name or the identifier; an empty term
            // lists nobody.
            var searchTerms = SearchTerm.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var result = string.IsNullOrEmpty(SearchTerm)
                ? []
                : allPatients.FindAll(vm => PatientSearchUtil.MatchPredicate(vm.Patient, searchTerms));

            result.Sort((x, y) => BatchTestBatteriesViewModel.CompareByLastNameFirstName(x.Patient, y.Patient));
            SearchedPatients = result;
        }

        #endregion

        #region Private Fields

        private readonly IBatchDataManager batchDataManager;
        private readonly List<PatientBatchTestsViewModel> allPatients;

        private readonly PropertyFactory<BatchTestsViewModel> propertyFactory;

        private readonly Property<string> searchTermProperty;
        private readonly Property<List<PatientBatchTestsViewModel>> searchedPatientsProperty;
        private readonly Property<PatientBatchTestsViewModel> selectedPatientProperty;

        #endregion

        #region Disposing

        /// <summary>
        /// The manager outlives the screen, so its event lets go of this instance here. Assigned
        /// tests are disposed by their patients.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            batchDataManager.BatchTestBatteryAdded -= OnBatchTestBatteryAdded;
            MyPropertyChanged -= OnMyPropertyChanged;

            foreach (var test in UnassignedTests)
            {
                test.Dispose();
            }

            foreach (var patient in allPatients)
            {
                patient.Dispose();
            }
        }

        #endregion
    }
}
