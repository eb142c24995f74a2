/*
 * Builds the two ear view models of the multi-Hz standard tab. One is laid out for MainOffice's
 * primary ear and the other for the opposite ear.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Configuration;

    /// <summary>
    /// View model of the multi-Hz standard tab: each ear's standard tympanogram and details from the
    /// open session's multi-Hz test.
    /// </summary>
    public class MultiHzStandardViewModel : MultiHzTympanometryBaseViewModel
    {
        public MultiHzStandardViewModel()
        {
            // The primary ear is read once here, so a later change on MainOffice does not swap the
            // two layouts.
            var primaryEar = MainOffice.Instance.PrimaryEar;
            // Both ears share one DataProvider, so they read the same session.
            var dataProvider = new DataProvider();
            PrimaryEarViewModel = new MultiHz226TympanometryEarViewModel(new TympanometryGraphConfiguration { Layout = primaryEar }, dataProvider);
            SecondaryEarViewModel = new MultiHz226TympanometryEarViewModel(new TympanometryGraphConfiguration { Layout = EarUtil.GetOtherEar(primaryEar) }, dataProvider);
        }

        public MultiHz226TympanometryEarViewModel PrimaryEarViewModel { get; }

        public MultiHz226TympanometryEarViewModel SecondaryEarViewModel { get; }
    }
}
