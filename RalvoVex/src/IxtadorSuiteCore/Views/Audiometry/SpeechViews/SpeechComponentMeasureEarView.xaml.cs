/*
 * A WPF user control whose code only loads its XAML layout, with no state or logic of its own.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SpeechComponentMeasureEarView.xaml
    /// </summary>
    public partial class SpeechComponentMeasureEarView : UserControl
    {
        public SpeechComponentMeasureEarView()
        {
            // Builds the elements declared in the XAML; without this call the control shows
            // nothing.
            this.InitializeComponent();
        }
    }
}
