/*
 * Builds the ETF intact tab's two ear view models, one for MainOffice's primary ear and one for
 * the opposite ear, both sharing one DataProvider. The graph configurations are kept as fields
 * because both ear view models hold these same objects. When the inherited ProbeTone changes, the
 * handler writes the new tone into both configurations instead of creating new view models.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfIntact
{
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Configuration;

    /// <summary>
    /// View model of the ETF intact tab: each ear's tympanograms and details from the open session
    /// at the probe tone the tab shows.
    /// </summary>
    public class EtfIntactViewModel : TympanometryBaseViewModel
    {
        private readonly TympanometryGraphConfiguration primaryConfiguration;
        private readonly TympanometryGraphConfiguration secondaryConfiguration;

        public EtfIntactViewModel()
        {
            // Set before the configurations are made so that both start at 226 Hz. The handler is
            // not attached yet, so this assignment does not reach it.
            ProbeTone = IxtadorTympanometry.Domain.Model.ProbeTone.Hz226;
            var primaryEar = MainOffice.Instance.PrimaryEar;
            var dataProvider = new DataProvider();
            primaryConfiguration = new TympanometryGraphConfiguration { Layout = primaryEar, ProbeTone = ProbeTone };
            secondaryConfiguration = new TympanometryGraphConfiguration { Layout = EarUtil.GetOtherEar(primaryEar), ProbeTone = ProbeTone };
            PrimaryEarViewModel = new EtfIntactEarViewModel(primaryConfiguration, dataProvider);
            SecondaryEarViewModel = new EtfIntactEarViewModel(secondaryConfiguration, dataProvider);

            // Only the shared configurations are updated, and no ear view model is rebuilt.
            MyPropertyChanged += propertyName =>
            {
                if (propertyName == ProbeTonePropertyName)
                {
                    primaryConfiguration.ProbeTone = ProbeTone;
                    secondaryConfiguration.ProbeTone = ProbeTone;
                }
            };
        }

        public EtfIntactEarViewModel PrimaryEarViewModel { get; }

        public EtfIntactEarViewModel SecondaryEarViewModel { get; }
    }
}
