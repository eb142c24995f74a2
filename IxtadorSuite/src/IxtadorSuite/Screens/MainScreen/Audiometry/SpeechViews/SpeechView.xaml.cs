/*
 * WPF user control whose code-behind does nothing beyond loading its XAML layout.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    /// <summary>
    ///     Interaction logic for SpeechView.xaml
    /// </summary>
    public partial class SpeechView: UserControl
    {
        public SpeechView()
        {
            // Creates the XAML-declared elements and connects named fields to them.
            InitializeComponent();
        }
    }
}
