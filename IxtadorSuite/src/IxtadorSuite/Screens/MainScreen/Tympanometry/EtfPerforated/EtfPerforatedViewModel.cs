/*
 * Builds one perforated ETF detail view model per ear, one for MainOffice's primary ear and one
 * for the opposite ear, both reading through one DataProvider.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfPerforated
{
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.ETF;

    /// <summary>
    /// View model of the ETF perforated tab: the opening and closing points of each ear's
    /// perforated test in the open session.
    /// </summary>
    public class EtfPerforatedViewModel : TympanometryBaseViewModel
    {
        public EtfPerforatedViewModel()
        {
            // The primary ear is read once, so the layouts do not follow a later change on
            // MainOffice.
            var primaryEar = MainOffice.Instance.PrimaryEar;
            var dataProvider = new DataProvider();
            // Unlike the other tympanometry tabs, these configurations have no probe tone and are
            // held only in locals, so a ProbeTone change on this view model reaches neither ear.
            var primaryConfiguration = new EtfPerforatedConfiguration { Layout = primaryEar };
            var secondaryConfiguration = new EtfPerforatedConfiguration { Layout = EarUtil.GetOtherEar(primaryEar) };
            PrimaryEarDetailViewModel = new EtfPerforatedDetailViewModel(primaryConfiguration, dataProvider);
            SecondaryEarDetailViewModel = new EtfPerforatedDetailViewModel(secondaryConfiguration, dataProvider);
        }

        public EtfPerforatedDetailViewModel PrimaryEarDetailViewModel { get; }

        public EtfPerforatedDetailViewModel SecondaryEarDetailViewModel { get; }
    }
}
