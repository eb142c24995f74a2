using System.Windows.Controls;

namespace ValbeLia.IxtadorOtoscopy.Views
{
    /// <summary>
    /// The otoscopy plug-in's report view: its Content is one of the plug-in's view models, shown
    /// by the data templates of its resources.
    /// </summary>
    public partial class OtoscopyComponentRptView : UserControl
    {
        public OtoscopyComponentRptView()
        {
            InitializeComponent();
        }
    }
}
