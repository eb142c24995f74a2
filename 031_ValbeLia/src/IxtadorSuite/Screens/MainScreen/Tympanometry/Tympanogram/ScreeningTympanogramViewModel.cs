namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram
{
    /// <summary>
    /// View model of the screening tympanogram tab, in its smallest form (the screens are part two
    /// of 031).
    /// </summary>
    public class ScreeningTympanogramViewModel : TympanometryBaseViewModel
    {
        public CombinedTympanometryViewModel CombinedTympViewModel { get; } = new CombinedTympanometryViewModel();
    }
}
