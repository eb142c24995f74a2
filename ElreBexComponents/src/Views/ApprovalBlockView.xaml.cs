/*
 * WPF user control whose constructor loads its XAML-defined layout via InitializeComponent.
 */
using System.Windows.Controls;

namespace ValbeLia.ElreBex.Views;

public partial class ApprovalBlockView : UserControl
{
    public ApprovalBlockView()
    {
        InitializeComponent();
    }
}
