namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    /// <summary>
    /// View model of a multi-Hz tab, in its smallest form (the screens are part two of 031).
    /// </summary>
    public class MultiHzSavedTympViewModel : MultiHzTympanometryBaseViewModel
    {
        public MultiHzSavedTympViewModel(int index)
        {
            Index = index;
        }

        /// <summary>
        /// Which of the saved tympanograms (0 to 2) the tab shows.
        /// </summary>
        public int Index { get; }
    }
}
