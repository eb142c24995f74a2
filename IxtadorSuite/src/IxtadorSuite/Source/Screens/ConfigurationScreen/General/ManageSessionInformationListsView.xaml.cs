/*
 * WPF user control code-behind whose constructor only loads its markup layout.
 */
namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
	public partial class ManageSessionInformationListsView : System.Windows.Controls.UserControl
	{
		public ManageSessionInformationListsView()
		{
			// Builds the markup-defined content; without this the control shows nothing.
			InitializeComponent();
		}
	}
}
