namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.Ambient
{
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;

    /// <summary>
    /// View model of the ambient (noise monitoring) tab, in its smallest form (the screens are part
    /// two of 031).
    /// </summary>
    public class NoiseMonitoringViewModel : ViewModel
    {
        public NoiseMonitoringViewModel(MainOffice mainOffice)
        {
            MainOffice = mainOffice;
        }

        public MainOffice MainOffice { get; }

        /// <summary>
        /// Shows the noise monitoring test of the open session.
        /// </summary>
        public void UpdateData()
        {
        }
    }
}
