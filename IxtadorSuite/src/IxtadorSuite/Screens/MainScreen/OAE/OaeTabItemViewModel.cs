namespace ValbeLia.IxtadorSuite.Screens.MainScreen.OAE
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorOAEScreener.ModelEntity;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Views.OAE;

    /// <summary>
    /// View model of an OAE tab (DP or TE): the open session's tests of the tab's kind, listed per
    /// ear newest first, and the selected one shown in full (its result, data table and chart).
    /// </summary>
    public class OaeTabItemViewModel<T> : ViewModel where T : OaeTestViewModel, new()
    {
        private OAEScreenerTest selectedTest;

        public OaeTabItemViewModel(IConfiguration configuration)
        {
            SelectedTestViewModel = new T();
        }

        /// <summary>
        /// The test shown in full; a test chosen in an ear's list is shown (the other ear's list, which
        /// does not hold it, reports no choice).
        /// </summary>
        public OAEScreenerTest SelectedTest
        {
            get => selectedTest;
            set
            {
                if (value != null)
                {
                    SetSelectedTest(value, false);
                }
            }
        }

        /// <summary>
        /// The selected test in full.
        /// </summary>
        public T SelectedTestViewModel { get; private set; }

        public ObservableCollection<T> RightEarTests { get; } = new ObservableCollection<T>();

        public ObservableCollection<T> LeftEarTests { get; } = new ObservableCollection<T>();

        /// <summary>
        /// Shows a test in full; with refresh, the lists of both ears are read again from the session.
        /// </summary>
        public void SetSelectedTest(OAEScreenerTest test, bool refresh)
        {
            if (refresh)
            {
                Fill(RightEarTests, Ear.Right);
                Fill(LeftEarTests, Ear.Left);
            }

            selectedTest = test;
            if (test == null)
            {
                // Update keeps the test it shows for none, so the panel is shown empty as at start.
                SelectedTestViewModel = new T();
                RaisePropertyChangedEvent(nameof(SelectedTestViewModel));
            }

            SelectedTestViewModel.Update(test);
            RaisePropertyChangedEvent(nameof(SelectedTest));
        }

        private void Fill(ObservableCollection<T> tests, Ear ear)
        {
            tests.Clear();
            var isTe = typeof(TeTestViewModel).IsAssignableFrom(typeof(T));
            var session = MainOffice.Instance.Session;
            var found = session?.FindTests<OAEScreenerTest>(t => Equals(t.Ear, ear) && t is TeTest == isTe) ?? Enumerable.Empty<OAEScreenerTest>();
            foreach (var test in found.OrderByDescending(t => t.CreationDate))
            {
                var row = new T();
                row.Update(test);
                tests.Add(row);
            }
        }
    }
}
