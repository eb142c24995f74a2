using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry
{
    /// <summary>
    /// The table of a TympanometryDetailViewModel.
    /// </summary>
    public partial class TympanometryDetailView : UserControl
    {
        public TympanometryDetailView()
        {
            InitializeComponent();
        }
    }
}
