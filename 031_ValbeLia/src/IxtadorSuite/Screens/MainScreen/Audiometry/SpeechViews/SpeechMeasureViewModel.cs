namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;

    /// <summary>
    /// View model of the speech measures table, in its smallest form (the screens are part two of
    /// 031).
    /// </summary>
    public class SpeechMeasureViewModel : ViewModel
    {
        public SpeechMeasureViewModel(IMainOffice mainOffice)
        {
            MainOffice = mainOffice;
        }

        public IMainOffice MainOffice { get; }

        /// <summary>
        /// Shows the speech measures of the open session.
        /// </summary>
        public void Refresh()
        {
        }
    }
}
