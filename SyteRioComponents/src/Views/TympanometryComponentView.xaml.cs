using System.Windows.Controls;

namespace ValbeLia.SyteRio.Views
{
    /// <summary>
    /// Hosts a tympanometry report block; its resources hold one template per block view model.
    /// </summary>
    public partial class TympanometryComponentView : UserControl
    {
        public TympanometryComponentView()
        {
            InitializeComponent();
        }
    }
}
