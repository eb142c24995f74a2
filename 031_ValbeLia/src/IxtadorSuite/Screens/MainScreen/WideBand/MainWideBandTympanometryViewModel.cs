namespace ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand
{
    using System;
    using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
    using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    /// <summary>
    /// View model of the wide-band tab, in its smallest form (the screens are part two of 031): the
    /// diagnostic tympanogram shown beside the wide-band results, and the events that show and hide
    /// the wide-band probe-tone selector.
    /// </summary>
    public class MainWideBandTympanometryViewModel : TympanometryBaseViewModel
    {
        public MainWideBandTympanometryViewModel()
        {
            DiagnosticTympanogramViewModel = new DiagnosticTympanogramViewModel(true);
            DiagnosticData = new TympanometryTabViewData(TympanometryTestTypes.Diagnostic, 0, null, typeof(DiagnosticTympanometry));
        }

        public event Action DisplayWideBandProbeToneCombobox;

        public event Action HideWideBandProbeToneCombobox;

        public DiagnosticTympanogramViewModel DiagnosticTympanogramViewModel { get; }

        public TympanometryTabViewData DiagnosticData { get; }
    }
}
