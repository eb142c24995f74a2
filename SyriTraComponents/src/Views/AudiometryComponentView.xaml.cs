/*
 * A WPF user control whose constructor only loads the layout from its paired XAML.
 */
using System.Windows.Controls;

namespace ValbeLia.SyriTra.Views
{
    /// <summary>
    /// Interaction logic for AudiometryComponentView.xaml
    /// </summary>
    public partial class AudiometryComponentView : UserControl
    {
        public AudiometryComponentView()
        {
            // Without this call, the control's XAML-defined elements are never built.
            InitializeComponent();
        }
    }
}
