/*
 * WPF user control with no logic of its own; its constructor only builds the layout declared in
 * XAML.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    public partial class MultiHzStandardView : UserControl
    {
        #region Methods

        #region Public

        public MultiHzStandardView()
        {
            // Loads the paired XAML markup; elements named there stay null until this call runs.
            InitializeComponent();
        }

        #endregion

        #endregion
    }
}
