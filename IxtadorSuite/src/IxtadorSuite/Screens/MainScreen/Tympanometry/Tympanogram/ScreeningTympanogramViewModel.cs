/*
 * Builds each ear's screening view model from its own screening configuration, one for
 * MainOffice's primary ear and one for the opposite ear, both sharing one DataProvider. The
 * configurations are kept as fields so that a change of the inherited ProbeTone is written into
 * the objects the ear view models already hold, rather than rebuilding those view models.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram
{
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening;

    /// <summary>
    /// View model of the screening tympanogram tab: each ear's screening tympanogram, details and
    /// reflexes from the open session at the probe tone the tab shows.
    /// </summary>
    public class ScreeningTympanogramViewModel : TympanometryBaseViewModel
    {
        private readonly ScreeningConfiguration primaryConfiguration;
        private readonly ScreeningConfiguration secondaryConfiguration;

        /// <summary>
        /// Created once with this view model and exposed as read-only.
        /// </summary>
        public CombinedTympanometryViewModel CombinedTympViewModel { get; } = new CombinedTympanometryViewModel();

        public ScreeningTympanogramViewModel()
        {
            // 226 Hz is set before the handler below exists, so it goes only into the
            // configurations made next.
            ProbeTone = IxtadorTympanometry.Domain.Model.ProbeTone.Hz226;
            var primaryEar = MainOffice.Instance.PrimaryEar;
            var dataProvider = new DataProvider();
            primaryConfiguration = new ScreeningConfiguration { Layout = primaryEar, ProbeTone = ProbeTone };
            secondaryConfiguration = new ScreeningConfiguration { Layout = EarUtil.GetOtherEar(primaryEar), ProbeTone = ProbeTone };
            PrimaryEarViewModel = new ScreeningTympViewModel(primaryConfiguration, dataProvider);
            SecondaryEarViewModel = new ScreeningTympViewModel(secondaryConfiguration, dataProvider);

            // Both configurations are updated on each ProbeTone change, while other property names
            // are ignored.
            MyPropertyChanged += propertyName =>
            {
                if (propertyName == ProbeTonePropertyName)
                {
                    primaryConfiguration.ProbeTone = ProbeTone;
                    secondaryConfiguration.ProbeTone = ProbeTone;
                }
            };
        }

        public ScreeningTympViewModel PrimaryEarViewModel { get; }

        public ScreeningTympViewModel SecondaryEarViewModel { get; }
    }
}
