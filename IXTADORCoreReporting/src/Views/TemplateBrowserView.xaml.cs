using System.Windows.Controls;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    /// <summary>
    /// The template browser; its data context is a <see cref="TemplateBrowserViewModel"/>.
    /// </summary>
    public partial class TemplateBrowserView : UserControl
    {
        public TemplateBrowserView()
        {
            InitializeComponent();
        }
    }
}
