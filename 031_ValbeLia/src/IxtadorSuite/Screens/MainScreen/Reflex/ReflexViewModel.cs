namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Reflex
{
    using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;

    /// <summary>
    /// View model of the reflex tab, in its smallest form (the screens are part two of 031): the
    /// probe tone and the selected reflex tab.
    /// </summary>
    public class ReflexViewModel : TympanometryBaseViewModel
    {
        public ReflexViewModel(PrimaryViewModel primaryViewModel)
        {
            PrimaryViewModel = primaryViewModel;
        }

        public PrimaryViewModel PrimaryViewModel { get; }

        /// <summary>
        /// The selected reflex tab, or null when none is selected.
        /// </summary>
        public TympanometryTabViewData CurrentTest { get; set; }
    }
}
