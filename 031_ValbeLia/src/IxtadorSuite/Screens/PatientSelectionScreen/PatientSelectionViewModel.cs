namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    using System.Windows;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuite.Services;

    /// <summary>
    /// View model of the patient and session chooser, in its smallest form (the screens are part two
    /// of 031).
    /// </summary>
    public class PatientSelectionViewModel : ViewModel
    {
        internal PatientEditService PatientEditService { get; set; }

        public bool SelectOnlyMode { get; set; }

        public bool IsPatientSelection { get; set; }

        public static void RadExpanderPatientCollapsed(object sender, RoutedEventArgs e)
        {
            PatientSelectionService.Collapse();
        }

        public static void RadExpanderPatientExpanded(object sender, RoutedEventArgs e)
        {
            PatientSelectionService.Expand();
        }
    }
}
