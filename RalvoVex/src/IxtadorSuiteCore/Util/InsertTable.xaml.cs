using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Util
{
    /// <summary>
    /// Interaction logic for InsertTable.xaml
    /// </summary>
    public partial class InsertTable : UserControl
    {
        public InsertTable()
        {
            InitializeComponent();
        }
    }
}
