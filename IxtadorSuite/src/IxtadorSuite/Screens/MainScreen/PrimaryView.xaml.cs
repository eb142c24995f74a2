namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    using System.Windows.Controls;

    /// <summary>
    /// The main screen; its data context is the PrimaryViewModel.
    /// </summary>
    public partial class PrimaryView : UserControl
    {
        public PrimaryView()
        {
            InitializeComponent();
        }
    }
}
