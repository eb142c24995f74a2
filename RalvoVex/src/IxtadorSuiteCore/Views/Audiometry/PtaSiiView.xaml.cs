using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    /// <summary>
    /// Interaction logic for PtaSiiView.xaml
    /// </summary>
    public partial class PtaSiiView : UserControl
    {
        public PtaSiiView()
        {
            InitializeComponent();
        }
    }
}
