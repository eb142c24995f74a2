/*
 * Lists patients for selection with incremental search. The constructor reads every non-null
 * demographics record from MainOffice's repository once, then wraps and sorts the records into
 * allPatients and copies them into the observable Patients collection. Each change to SearchTerm
 * reaches UpdatePatients through MyPropertyChanged. UpdatePatients rebuilds Patients from
 * allPatients, either in full or filtered by MatchCountPredicate. Ok and Cancel only set
 * CompletionStatus, and Clear empties the search term, which restores the full list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    public class SearchablePatientViewModel : ViewModel
    {
        public static readonly string SearchTermPropertyName;
        public static readonly string SelectedPatientPropertyName;
        public static readonly string CompletionStatusPropertyName;

        public static readonly RoutedUICommand CancelCommand;
        public static readonly RoutedUICommand OkCommand;
        public static readonly RoutedUICommand ClearCommand;

        private static readonly Type ClassType;

        private readonly Property<bool?> completionStatusProperty;
        private readonly Property<string> searchTermProperty;
        /// <summary>
        /// Master list, built once and never filtered; Patients is rebuilt from it on every search.
        /// </summary>
        private readonly List<PatientDemographicsViewModel> allPatients;
        /// <summary>
        /// The same collection instance is kept for the view model's lifetime and is cleared and
        /// refilled, not replaced.
        /// </summary>
        private readonly ObservableCollection<PatientDemographicsViewModel> patients;

        static SearchablePatientViewModel()
        {
            SearchTermPropertyName = GetPropertyName(x => x.SearchTerm);
            SelectedPatientPropertyName = GetPropertyName(x => x.SelectedPatient);
            CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);

            ClassType = typeof(PatientListSelectorViewModel);

            CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
            OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
            ClearCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Clear");
        }

        public SearchablePatientViewModel()
        {
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted);
            RegisterClassCommandBinding(ClassType, ClearCommand, ClearExecuted);

            var propertyFactory = new PropertyFactory<PatientSelectionViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(SearchTermPropertyName, out searchTermProperty);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);

            patients = new ObservableCollection<PatientDemographicsViewModel>();
            IPatientRepository<IxtadorCore.Domain.ModelEntities.Patient> patientRepository = MainOffice.Instance.Repository;

            allPatients = new List<PatientDemographicsViewModel>();
            // Null records are skipped here, so every wrapper holds demographics.
            foreach (IPatientDemographics patientDemographics in patientRepository.PatientDemographics.Where(
                patientDemographics => patientDemographics != null))
            {
                allPatients.Add(new PatientDemographicsViewModel(patientDemographics));
            }

            // Sorted once here, so restoring the unfiltered list needs no further sort.
            allPatients.Sort(CompareByLastNameFirstName);
            foreach (PatientDemographicsViewModel patient in allPatients)
            {
                patients.Add(patient);
            }

            // Only SearchTerm changes act on this handler; other property changes pass through it
            // unused.
            MyPropertyChanged += OnMyPropertyChanged;

            PatientIdLabel = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.PatientId);
        }

        public FieldLabel PatientIdLabel { get; private set; }

        public bool? CompletionStatus => completionStatusProperty.Value;

        public ObservableCollection<PatientDemographicsViewModel> Patients => patients;

        public string SearchTerm
        {
            get => searchTermProperty.Value;
            set => searchTermProperty.Value = value;
        }

        private void OnMyPropertyChanged(string propertyName)
        {
            if (propertyName == SearchTermPropertyName)
            {
                UpdatePatients();
            }
        }

        /// <summary>
        /// Orders null before non-null, then by last name and then by first name, both ignoring
        /// case. For example "adams, Bob" against "Adams, al": the last names tie, "al" sorts
        /// before "Bob", so the result is positive and al's entry comes first.
        /// </summary>
        public static int CompareByLastNameFirstName(PatientDemographicsViewModel x, PatientDemographicsViewModel y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            int compareResult = string.Compare(x.PatientDemographics.LastName, y.PatientDemographics.LastName, true);
            if (compareResult == 0)
            {
                compareResult = string.Compare(x.PatientDemographics.FirstName, y.PatientDemographics.FirstName, true);
            }
            return compareResult;
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            completionStatusProperty.Value = false;
        }

        /// <summary>
        /// Declared protected virtual so derived classes can replace what Ok does.
        /// </summary>
        protected virtual void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            completionStatusProperty.Value = true;
        }

        private void ClearExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The empty term raises a SearchTerm change, so UpdatePatients runs with an empty key
            // and shows every patient again.
            searchTermProperty.Value = string.Empty;
        }

        private void UpdatePatients()
        {
            // Cleared first so that each search replaces the previous result and never adds to it.
            patients.Clear();

            var searchKey = searchTermProperty.Value;
            if (string.IsNullOrEmpty(searchKey))
            {
                foreach (PatientDemographicsViewModel patient in allPatients)
                {
                    patients.Add(patient);
                }
                return;
            }

            // Splits on spaces and drops empty pieces, so "  smi  jo " gives "smi" and "jo"; a
            // term of only spaces gives no pieces, and every patient is returned.
            IEnumerable<PatientDemographicsViewModel> matchingPatients =
                FindSelectablePatients(searchKey.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries));

            foreach (PatientDemographicsViewModel patient in matchingPatients)
            {
                patients.Add(patient);
            }
        }

        private IEnumerable<PatientDemographicsViewModel> FindSelectablePatients(
            ICollection<string> searchTerms)
        {
            // Works on a copy, so filtering and sorting never change allPatients.
            var matchingPatients = new List<PatientDemographicsViewModel>(allPatients);

            if (searchTerms == null || searchTerms.Count == 0)
            {
                return matchingPatients;
            }

            matchingPatients = matchingPatients.FindAll(x => MatchCountPredicate(x, searchTerms));
            matchingPatients.Sort(CompareByLastNameFirstName);
            return matchingPatients;
        }

        /// <summary>
        /// A patient matches when each search term is a case-insensitive prefix, under the current
        /// culture, of a different field among first name, last name and identifier.
        /// </summary>
        private static bool MatchCountPredicate(PatientDemographicsViewModel viewModel, IEnumerable<string> searchTerms)
        {
            if (viewModel == null || searchTerms == null)
            {
                return false;
            }

            var matchCount = 0;

            var list = new List<string>
            {
                viewModel.PatientDemographics.FirstName,
                viewModel.PatientDemographics.LastName,
                viewModel.PatientDemographics.Identifier,
            };

            // For example, "jo jo" against John Jones: the first "jo" takes FirstName, the second
            // takes LastName, and 2 matches against 2 terms passes; against John Smith only one
            // term matches. With only three fields, four or more terms never match.
            foreach (var searchTerm in searchTerms)
            {
                foreach (var demoInfo in list)
                {
                    if (demoInfo.StartsWith(searchTerm, ignoreCase: true, culture: null))
                    {
                        // A matched field is removed so it can't satisfy a second term; the break
                        // right after it ends the inner loop before it goes on over the changed
                        // list.
                        list.Remove(demoInfo);

                        matchCount++;
                        break;
                    }
                }
            }

            // Each term adds at most one to matchCount, so this passes only when every term has
            // matched.
            return matchCount >= searchTerms.Count();
        }

        private static string GetPropertyName(
            Expression<Func<PatientListSelectorViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}
