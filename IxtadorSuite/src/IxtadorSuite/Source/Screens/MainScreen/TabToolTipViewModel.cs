namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen
{
    using ValbeLia.IxtadorCore.Framework;

    /// <summary>
    /// View model of a main tab's tool tip, in its smallest form.
    /// </summary>
    public class TabToolTipViewModel : ViewModel
    {
    }
}
