/*
 * Shows each ear's saved tympanogram at one fixed index from the open session's multi-Hz test, on
 * a chart and in a detail panel. The constructor builds a chart view model and a detail view model
 * for each ear from per-ear graph configurations that share one DataProvider, then fills them. Any
 * change to the session's properties repeats that fill. UpdateData looks up both ears through
 * GetSavedTympanometry and passes each result, which may be null, to that ear's chart and detail
 * view models.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    using System.Linq;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    /// <summary>
    /// View model of a multi-Hz saved tympanogram tab: each ear's saved tympanogram of that index,
    /// drawn with its details, from the open session's multi-Hz test.
    /// </summary>
    public class MultiHzSavedTympViewModel : MultiHzTympanometryBaseViewModel
    {
        private readonly DataProvider dataProvider;

        public MultiHzSavedTympViewModel(int index)
        {
            // Index must be set before the first UpdateData call below, because the lookup reads
            // it.
            Index = index;
            var primaryEar = MainOffice.Instance.PrimaryEar;
            var primaryConfiguration = new TympanometryGraphConfiguration { Layout = primaryEar };
            // The secondary panel always shows the ear opposite the primary ear, so the two panels
            // never show the same ear.
            var secondaryConfiguration = new TympanometryGraphConfiguration { Layout = EarUtil.GetOtherEar(primaryEar) };
            dataProvider = new DataProvider();
            PrimaryEarGraphViewModel = new TympanometryChartViewModel(primaryConfiguration);
            SecondaryEarGraphViewModel = new TympanometryChartViewModel(secondaryConfiguration);
            PrimaryEarDetailViewModel = new TympanometryDetailViewModel(primaryConfiguration, dataProvider);
            SecondaryEarDetailViewModel = new TympanometryDetailViewModel(secondaryConfiguration, dataProvider);
            // Every session property change refills both ears, so the tab follows edits to the
            // open session.
            dataProvider.SessionHolder.PrincipalsPropertiesChanged += (s, e) => UpdateData();
            UpdateData();
        }

        /// <summary>
        /// Which of the saved tympanograms (0 to 2) the tab shows.
        /// </summary>
        public int Index { get; }

        public TympanometryChartViewModel PrimaryEarGraphViewModel { get; }

        public TympanometryChartViewModel SecondaryEarGraphViewModel { get; }

        public TympanometryDetailViewModel PrimaryEarDetailViewModel { get; }

        public TympanometryDetailViewModel SecondaryEarDetailViewModel { get; }

        /// <summary>
        /// The saved tympanogram of an ear at this tab's index, if the session holds one.
        /// </summary>
        public MultiHzStandardTympanometry GetSavedTympanometry(Ear ear)
        {
            var multiHz = dataProvider.Session?.FindTest<MultiHzTympanometry>(t => Equals(t.Ear, ear));
            // This returns null when there is no session, no multi-Hz test for the ear, or no
            // saved list. ElementAtOrDefault also gives null past the end: Index 2 with two saved
            // tympanograms yields null.
            return multiHz?.SavedTympanometries?.ElementAtOrDefault(Index);
        }

        private void UpdateData()
        {
            // Each ear is looked up on its own, so one ear can show a tympanogram while the other
            // gets null.
            var primary = GetSavedTympanometry(PrimaryEarDetailViewModel.Ear);
            var secondary = GetSavedTympanometry(SecondaryEarDetailViewModel.Ear);
            PrimaryEarGraphViewModel.UpdateData(primary);
            SecondaryEarGraphViewModel.UpdateData(secondary);
            PrimaryEarDetailViewModel.UpdateData(primary);
            SecondaryEarDetailViewModel.UpdateData(secondary);
        }
    }
}
