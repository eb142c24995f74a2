namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    /// <summary>
    /// View model of a multi-Hz tab, in its smallest form (the screens are part two of 031).
    /// </summary>
    public class MultiHzResonanceViewModel : MultiHzTympanometryBaseViewModel
    {    }
}
