namespace ValbeLia.IxtadorSuite.Screens.MainScreen.SessionComments
{
    using ValbeLia.IxtadorCore.Framework;

    /// <summary>
    /// View model of the information panel's session comments preview, in its smallest form (the
    /// screens are part two of 031).
    /// </summary>
    public class SessionCommentsPreviewViewModel : ViewModel
    {
        public bool IsExpanded { get; set; }
    }
}
