using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    /// <summary>
    /// Interaction logic for AudiogramChart.xaml
    /// </summary>
    public partial class AudiogramChart : UserControl
    {
        public AudiogramChart()
        {
            // Builds the chart and side panels; named fields stay null until then.
            InitializeComponent();
        }
    }
}
