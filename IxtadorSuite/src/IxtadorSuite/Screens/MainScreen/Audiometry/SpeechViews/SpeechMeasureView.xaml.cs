/*
 * WPF user control code-behind that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    /// <summary>
    /// Interaction logic for SpeechMeasureView.xaml
    /// </summary>
    public partial class SpeechMeasureView: UserControl
    {
        public SpeechMeasureView()
        {
            // Builds the elements declared in the XAML; named fields stay null until this runs.
            InitializeComponent();
        }
    }
}
