namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;

    /// <summary>
    /// View model of the speech measure editor, in its smallest form (the screens are part two of
    /// 031): the measure and point being edited, of one ear.
    /// </summary>
    public class SpeechMeasureEditViewModel : ViewModel
    {
        public SpeechMeasureEditViewModel(Ear ear, SpeechMeasure speechMeasure, SpeechPoint speechPoint)
        {
            Ear = ear;
            SpeechMeasure = speechMeasure;
            SpeechPoint = speechPoint;
        }

        public Ear Ear { get; }

        public SpeechMeasure SpeechMeasure { get; }

        public SpeechPoint SpeechPoint { get; }
    }
}
