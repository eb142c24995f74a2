namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

    /// <summary>
    /// View model of one session-information list page, in its smallest form (the screens are part
    /// two of 031).
    /// </summary>
    public class ManageReliabilitiesViewModel : ViewModel
    {
        public static readonly string ManageModePropertyName = nameof(ManageMode);

        private ManageMode manageMode;

        /// <summary>
        /// Whether the list is viewed or an entry is being added or edited.
        /// </summary>
        public ManageMode ManageMode
        {
            get => manageMode;
            set
            {
                manageMode = value;
                RaisePropertyChangedEvent(ManageModePropertyName);
            }
        }
    }
}
