namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen
{
    using ValbeLia.IxtadorCore.Framework;

    /// <summary>
    /// View model of a main tab's tool tip, in its smallest form (the screens are part two of 031).
    /// </summary>
    public class TabToolTipViewModel : ViewModel
    {
    }
}
