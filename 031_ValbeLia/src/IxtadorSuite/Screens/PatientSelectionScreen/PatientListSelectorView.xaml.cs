using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    /// <summary>
    /// Interaction logic for PatientListSelectorView.xaml
    /// </summary>
    public partial class PatientListSelectorView : UserControl
    {
        #region Constructor

        public PatientListSelectorView()
        {
            // Must run before any use of FirstFocus; named XAML elements stay null until it loads
            // them.
            InitializeComponent();
        }

        #endregion
    }
}
