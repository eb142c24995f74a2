/*
 * Builds the resonance tab's two per-ear view models once, at construction: one laid out for the
 * office's primary ear and one for the opposite ear, both given the same data provider.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Configuration;

    /// <summary>
    /// View model of the multi-Hz resonance tab: each ear's resonance tympanogram and details from the open
    /// session's multi-Hz test.
    /// </summary>
    public class MultiHzResonanceViewModel : MultiHzTympanometryBaseViewModel
    {
        public MultiHzResonanceViewModel()
        {
            var primaryEar = MainOffice.Instance.PrimaryEar;
            // A single provider instance is passed to both ear view models, so they share it
            // rather than each getting its own.
            var dataProvider = new DataProvider();
            PrimaryEarViewModel = new MultiHzResonanceTympanometryEarViewModel(new MultiHzTympanometryGraphConfiguration { Layout = primaryEar }, dataProvider);
            // The secondary layout is derived from the primary ear through EarUtil.GetOtherEar.
            SecondaryEarViewModel = new MultiHzResonanceTympanometryEarViewModel(new MultiHzTympanometryGraphConfiguration { Layout = EarUtil.GetOtherEar(primaryEar) }, dataProvider);
        }

        /// <summary>
        /// Both ear properties are get-only and assigned only in the constructor.
        /// </summary>
        public MultiHzResonanceTympanometryEarViewModel PrimaryEarViewModel { get; }

        public MultiHzResonanceTympanometryEarViewModel SecondaryEarViewModel { get; }
    }
}
