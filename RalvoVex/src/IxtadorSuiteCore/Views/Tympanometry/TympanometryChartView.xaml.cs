/*
 * Code-behind for a XAML view whose constructor only loads its markup.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry
{
    /// <summary>
    /// TympanometryChartView user control.
    /// </summary>
    public partial class TympanometryChartView
    {
        public TympanometryChartView()
        {
            // XAML-declared elements exist only after this call.
            InitializeComponent();
        }
    }
}
