// Stand-in for Telerik UI for WPF's grid view (namespaces Telerik.Windows.Controls and
// Telerik.Windows.Controls.GridView, not served here): the grid is WPF's DataGrid, its rows and
// columns WPF's, with the members that the project's code and XAML use.
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]

namespace Telerik.Windows.Controls
{
    public class RadGridView : Telerik.Windows.Controls.GridView.GridViewDataControl
    {
    }

    /// <summary>Where a dragged row would land relative to the row under the pointer.</summary>
    public enum DropPosition
    {
        Before,
        After,
        Inside
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public abstract class GridViewDataControl : DataGrid
    {
    }

    public class GridViewRow : DataGridRow
    {
    }

    /// <summary>A text column showing the value that DataMemberBinding reads from each item.</summary>
    public class GridViewDataColumn : DataGridTextColumn
    {
        public Binding DataMemberBinding
        {
            get { return Binding as Binding; }
            set { Binding = value; }
        }
    }

    public enum GridLinesVisibility
    {
        Both,
        None
    }
}
