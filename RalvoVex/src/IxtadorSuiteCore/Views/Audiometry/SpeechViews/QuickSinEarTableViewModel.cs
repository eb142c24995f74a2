/*
 * Holds the QuickSIN results for one table row as two values. The results table assigns them from
 * group 1 and group 2. Both values are set through SetProperty.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews
{
    #region Using Directives

    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;
    #endregion

    public class QuickSinEarTableViewModel : ViewModel
    {
        #region Constructors

        /// <summary>
        /// Both values start null until the owning view model assigns them.
        /// </summary>
        public QuickSinEarTableViewModel()
        {
        }

        #endregion

        private QuickSinEar quickSinEar1;
        private QuickSinEar quickSinEar2;

        #region Properties

        public QuickSinEar QuickSinEar1
        {
            get => quickSinEar1;
            set => SetProperty(ref quickSinEar1, value);
        }

        public QuickSinEar QuickSinEar2
        {
            get => quickSinEar2;
            set => SetProperty(ref quickSinEar2, value);
        }

        #endregion
    }
}
