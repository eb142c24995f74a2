namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class PhonemesOverlayConfigurationView : UserControl
    {
        public PhonemesOverlayConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A frequency left below the lowest one is raised once the editor is left.
        /// </summary>
        private void OnEditorLostFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as PhonemesOverlayConfigurationViewModel)?.OnLostFocus();
        }
    }
}
