namespace ValbeLia.IxtadorSuiteCore.Views.PredefinedComments {
	/// <summary>
	/// Interaction logic for CommentNameDialog.xaml
	/// </summary>
	public partial class CommentNameDialog {
		/// <summary>
		/// Holds no logic of its own beyond loading its XAML.
		/// </summary>
		public CommentNameDialog() {
			InitializeComponent();
		}
	}
}
