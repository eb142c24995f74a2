using System.Windows.Controls;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    /// <summary>
    /// One report page: the header, page and footer components of a <see cref="PageViewModel"/>
    /// placed on the page at their positions, scaled by <c>TemplateTransform</c>.
    /// </summary>
    public partial class TemplatePageView : UserControl
    {
        public TemplatePageView()
        {
            InitializeComponent();
        }
    }
}
