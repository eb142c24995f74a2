namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram
{
    using ValbeLia.IxtadorTympanometry.Domain.Model;

    /// <summary>
    /// View model of the diagnostic tympanogram tab, in its smallest form (the screens are part two
    /// of 031).
    /// </summary>
    public class DiagnosticTympanogramViewModel : TympanometryBaseViewModel
    {
        public CombinedTympanometryViewModel CombinedTympViewModel { get; } = new CombinedTympanometryViewModel();

        public DiagnosticTympanogramViewModel(bool isWideBand)
        {
            IsWideBand = isWideBand;
        }

        /// <summary>
        /// True when the tab stands in the wide-band screen.
        /// </summary>
        public bool IsWideBand { get; }

        /// <summary>
        /// The probe tone chosen in the wide-band screen's selector.
        /// </summary>
        public ProbeTone WideBandSelectedProbeTone { get; set; }
    }
}
