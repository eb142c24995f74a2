using System.Windows;

namespace CaldeLin
{
    /// <summary>
    /// Shown while the migrations run; it holds only its text.
    /// </summary>
    public partial class MigrationToolWindow : Window
    {
        public MigrationToolWindow()
        {
            InitializeComponent();
        }
    }
}
