/*
 * Code-behind of a user control that only loads its XAML layout through InitializeComponent and
 * holds no logic of its own.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution
{
    /// <summary>
    /// Interaction logic for FineResolutionTable.xaml
    /// </summary>
    public partial class FineResolutionTable : UserControl
    {
        public FineResolutionTable()
        {
            InitializeComponent();
        }
    }
}
