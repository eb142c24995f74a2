namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;

    /// <summary>
    /// View model of the speech measures table: the speech measures of each ear of the open session.
    /// </summary>
    public class SpeechMeasureViewModel : ViewModel
    {
        public SpeechMeasureViewModel(IMainOffice mainOffice)
        {
            PrimaryEarViewModel = new SpeechMeasureEarViewModel(mainOffice, mainOffice.PrimaryEar);
            SecondaryEarViewModel = new SpeechMeasureEarViewModel(mainOffice, EarUtil.GetOtherEar(mainOffice.PrimaryEar));
        }

        public SpeechMeasureEarViewModel PrimaryEarViewModel { get; }

        public SpeechMeasureEarViewModel SecondaryEarViewModel { get; }

        /// <summary>
        /// Shows the speech measures of the open session.
        /// </summary>
        public void Refresh()
        {
            PrimaryEarViewModel.UpdateData();
            SecondaryEarViewModel.UpdateData();
        }
    }
}
