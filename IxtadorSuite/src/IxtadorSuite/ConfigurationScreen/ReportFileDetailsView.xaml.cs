/*
 * Code-behind for the report file details view; it only loads its markup.
 */
namespace ValbeLia.IxtadorSuite.ConfigurationScreen
{
    using System.Windows.Controls;

    public partial class ReportFileDetailsView : UserControl
    {
        public ReportFileDetailsView()
        {
            InitializeComponent();
        }
    }
}
