namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Configuration;

    /// <summary>
    /// View model of the multi-Hz delta tab: each ear's delta (the admittance change across the probe tones) and details from the open
    /// session's multi-Hz test.
    /// </summary>
    public class MultiHzDeltaViewModel : MultiHzTympanometryBaseViewModel
    {
        public MultiHzDeltaViewModel()
        {
            var primaryEar = MainOffice.Instance.PrimaryEar;
            var dataProvider = new DataProvider();
            PrimaryEarViewModel = new MultiHzDeltaEarViewModel(new MultiHzTympanometryGraphConfiguration { Layout = primaryEar }, dataProvider);
            SecondaryEarViewModel = new MultiHzDeltaEarViewModel(new MultiHzTympanometryGraphConfiguration { Layout = EarUtil.GetOtherEar(primaryEar) }, dataProvider);
        }

        public MultiHzDeltaEarViewModel PrimaryEarViewModel { get; }

        public MultiHzDeltaEarViewModel SecondaryEarViewModel { get; }
    }
}
