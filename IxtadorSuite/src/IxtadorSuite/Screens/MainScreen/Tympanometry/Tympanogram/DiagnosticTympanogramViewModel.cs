/*
 * Builds both ears' diagnostic view models, each from a tympanogram graph configuration and a
 * reflex table configuration, with all of them sharing one DataProvider. The four configurations
 * are kept as fields so that OnMyPropertyChanged can write a new inherited ProbeTone into all of
 * them without rebuilding the ears. The wide-band flag given at construction goes to the graph
 * configurations and the ear view models. The wide-band selected probe tone is a separate value
 * that is forwarded to both ears whenever it is set.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram
{
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorTympanometry.Domain.Model;

    /// <summary>
    /// View model of the diagnostic tympanogram tab: each ear's tympanogram, details and reflex
    /// summaries from the open session at the probe tone the tab shows.
    /// </summary>
    public class DiagnosticTympanogramViewModel : TympanometryBaseViewModel
    {
        private readonly TympanometryGraphConfiguration primaryGraphConfiguration;
        private readonly TympanometryGraphConfiguration secondaryGraphConfiguration;
        private readonly ReflexTableConfiguration primaryReflexConfiguration;
        private readonly ReflexTableConfiguration secondaryReflexConfiguration;
        /// <summary>
        /// Backing value of WideBandSelectedProbeTone, kept apart from the inherited ProbeTone that
        /// drives the configurations.
        /// </summary>
        private ProbeTone wideBandSelectedProbeTone;

        /// <summary>
        /// Created with this view model and never replaced.
        /// </summary>
        public CombinedTympanometryViewModel CombinedTympViewModel { get; } = new CombinedTympanometryViewModel();

        public DiagnosticTympanogramViewModel(bool isWideBand)
        {
            // Set before the handler is attached at the end of the constructor, so the starting
            // 226 Hz goes into the configurations directly and does not run OnMyPropertyChanged.
            ProbeTone = ProbeTone.Hz226;

            var primaryEar = MainOffice.Instance.PrimaryEar;
            var dataProvider = new DataProvider();
            primaryGraphConfiguration = new TympanometryGraphConfiguration(isWideBand) { Layout = primaryEar, ProbeTone = ProbeTone };
            secondaryGraphConfiguration = new TympanometryGraphConfiguration(isWideBand) { Layout = EarUtil.GetOtherEar(primaryEar), ProbeTone = ProbeTone };
            primaryReflexConfiguration = new ReflexTableConfiguration { Layout = primaryEar, ProbeTone = ProbeTone };
            // Each ear's graph and reflex configurations start with the same layout and tone, and
            // they stay in step only through OnMyPropertyChanged.
            secondaryReflexConfiguration = new ReflexTableConfiguration { Layout = EarUtil.GetOtherEar(primaryEar), ProbeTone = ProbeTone };
            PrimaryEarViewModel = new DiagnosticTympanometryEarViewModel(primaryGraphConfiguration, primaryReflexConfiguration, dataProvider, isWideBand);
            SecondaryEarViewModel = new DiagnosticTympanometryEarViewModel(secondaryGraphConfiguration, secondaryReflexConfiguration, dataProvider, isWideBand);

            MyPropertyChanged += OnMyPropertyChanged;
        }

        public DiagnosticTympanometryEarViewModel PrimaryEarViewModel { get; }

        public DiagnosticTympanometryEarViewModel SecondaryEarViewModel { get; }

        /// <summary>
        /// The probe tone chosen in the wide-band screen's selector, passed on to both ears.
        /// </summary>
        public ProbeTone WideBandSelectedProbeTone
        {
            get => wideBandSelectedProbeTone;
            set
            {
                wideBandSelectedProbeTone = value;
                // Both ears are updated before the change is raised, so listeners see them already
                // holding the new tone.
                PrimaryEarViewModel.WideBandSelectedProbeTone = value;
                SecondaryEarViewModel.WideBandSelectedProbeTone = value;
                RaisePropertyChangedEvent(nameof(WideBandSelectedProbeTone));
            }
        }

        private void OnMyPropertyChanged(string propertyName)
        {
            // Only ProbeTone changes are handled, and Admittance and every other name are ignored.
            if (propertyName != ProbeTonePropertyName)
            {
                return;
            }

            // The graph and reflex configurations of both ears all receive the same tone.
            primaryGraphConfiguration.ProbeTone = ProbeTone;
            secondaryGraphConfiguration.ProbeTone = ProbeTone;
            primaryReflexConfiguration.ProbeTone = ProbeTone;
            secondaryReflexConfiguration.ProbeTone = ProbeTone;
        }
    }
}
