/*
 * User control for the OAE data table whose code-behind only tracks a maximum table height,
 * starting at positive infinity, which the attached property's change callback copies into a plain
 * field.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    /// <summary>
    /// Interaction logic for OAE Data DataTableView.xaml
    /// </summary>
    public partial class DataTableView : UserControl
	{
        /// <summary>
        /// Registered as an attached property under the name "MaxTableHeight"; each change runs
        /// OnMaxTableHiehgtChanged.
        /// </summary>
        public static DependencyProperty AcLabelVisibilityProperty = DependencyProperty.RegisterAttached(
            "MaxTableHeight",
            typeof(double),
			typeof(DataTableView),
            new PropertyMetadata(OnMaxTableHiehgtChanged));

        private double maxTableHeight = double.PositiveInfinity;
        public double MaxTableHeight
		{
            get
			{
                return maxTableHeight;
			}
			set
			{
                maxTableHeight = value;
			}
		}


        public DataTableView()
		{
			InitializeComponent();
		}

        private static void OnMaxTableHiehgtChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
            // The as-cast yields null for any other element type, so the change is ignored there.
            DataTableView dataTablev = dependencyObject as DataTableView;
			if (dataTablev != null)
			{
                dataTablev.maxTableHeight = (double)e.NewValue;
			}
		}
	}
}
