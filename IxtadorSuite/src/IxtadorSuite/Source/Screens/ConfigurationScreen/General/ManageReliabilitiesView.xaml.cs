/*
 * WPF user control code-behind whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
	/// <summary>
	/// Interaction logic for ManageReliabilitiesView.xaml
	/// </summary>
	public partial class ManageReliabilitiesView : UserControl
	{
		public ManageReliabilitiesView()
		{
			// Without this call, none of the XAML-declared elements are created.
			InitializeComponent();
		}


	}
}
