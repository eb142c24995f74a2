/*
 * Code-behind for the otoscopy snapshots list; it only loads its XAML.
 */
namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
    using System.Windows.Controls;

    public partial class OtoscopySnapshotsListView : UserControl
    {
        public OtoscopySnapshotsListView()
        {
            InitializeComponent();
        }
    }
}
