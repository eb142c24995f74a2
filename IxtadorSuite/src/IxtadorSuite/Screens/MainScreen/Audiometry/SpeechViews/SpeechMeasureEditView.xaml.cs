/*
 * Code-behind for the speech measure editor; its constructor only loads the XAML-defined controls.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    using System.Windows.Controls;

    public partial class SpeechMeasureEditView : UserControl
    {
        public SpeechMeasureEditView()
        {
            InitializeComponent();
        }
    }
}
