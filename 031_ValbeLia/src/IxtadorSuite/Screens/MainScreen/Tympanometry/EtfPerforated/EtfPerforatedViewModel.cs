namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfPerforated
{
    /// <summary>
    /// View model of the ETF perforated tab, in its smallest form (the screens are part two of 031).
    /// </summary>
    public class EtfPerforatedViewModel : TympanometryBaseViewModel
    {
    }
}
