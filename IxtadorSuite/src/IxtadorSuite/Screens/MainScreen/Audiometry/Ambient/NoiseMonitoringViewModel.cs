namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.Ambient
{
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;

    /// <summary>
    /// View model of the ambient (noise monitoring) tab: the open session's noise monitoring, its
    /// average levels, limits and alerts.
    /// </summary>
    public class NoiseMonitoringViewModel : ViewModel
    {
        public NoiseMonitoringViewModel(MainOffice mainOffice)
        {
            MainOffice = mainOffice;
            UpdateData();
        }

        public MainOffice MainOffice { get; }

        public NoiseMonitoring NoiseMonitoring { get; private set; }

        /// <summary>
        /// Shows the noise monitoring test of the open session.
        /// </summary>
        public void UpdateData()
        {
            NoiseMonitoring = MainOffice.Session?.FindTest<NoiseMonitoring>();
            RaisePropertyChangedEvent(nameof(NoiseMonitoring));
        }
    }
}
