namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
    using ValbeLia.IxtadorCore.Framework;

    /// <summary>
    /// View model of the information panel's test information (examiner, location, reliability,
    /// physician), in its smallest form (the screens are part two of 031).
    /// </summary>
    public class TestInformationViewModel : ViewModel
    {
        public bool IsComparedAudiogramMode { get; set; }

        public bool IsEditable { get; set; } = true;
    }
}
