namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfIntact
{
    /// <summary>
    /// View model of the ETF intact tab, in its smallest form (the screens are part two of 031).
    /// </summary>
    public class EtfIntactViewModel : TympanometryBaseViewModel
    {
    }
}
