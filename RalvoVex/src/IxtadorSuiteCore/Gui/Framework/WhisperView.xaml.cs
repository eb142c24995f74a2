using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Gui.Framework
{
    /// <summary>
    /// Interaction logic for WhisperView.xaml
    /// </summary>
    public partial class WhisperView : UserControl
    {
        public WhisperView()
        {
            InitializeComponent();
        }
    }
}
