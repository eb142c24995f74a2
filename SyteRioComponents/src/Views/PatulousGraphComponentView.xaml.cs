using System.Windows.Controls;

namespace ValbeLia.SyteRio.Views
{
    /// <summary>
    /// Hosts the patulous ETF graph block; its Content is the block's view model.
    /// </summary>
    public partial class PatulousGraphComponentView : UserControl
    {
        public PatulousGraphComponentView()
        {
            InitializeComponent();
        }
    }
}
