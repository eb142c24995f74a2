using System.Windows.Controls;

namespace ValbeLia.SyriTra.Views
{
    /// <summary>
    /// Interaction logic for AmbientComponentView.xaml
    /// </summary>
    public partial class AmbientComponentView : UserControl
    {
        public AmbientComponentView()
        {
            InitializeComponent();
        }
    }
}
