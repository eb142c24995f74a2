namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry
{
	#region Using Declarations
	using System.Windows.Controls;
	using System.Windows.Input;
	#endregion Using Declarations

	/// <summary>
	/// The Audiometry view.
	/// </summary>
	public partial class AudiometryView : UserControl
	{
		#region Constructors & Destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="AudiometryView"/> class.
		/// </summary>
		public AudiometryView() =>
			this.InitializeComponent();

		#endregion Constructors & Destructor

		#region Event Handling

		/// <summary>
		/// Handles the PreviewKeyDown event of the AudiometryView control.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// The <see cref="KeyEventArgs"/> instance containing the event data.
		/// </param>
		private void AudiometryView_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// The handler is wired only on this view in XAML, so the sender check lets every key
			// press through to the line below.
			if (!(sender is AudiometryView))
			{
				return;
			}

			// PreviewKeyDown tunnels from the window down, so marking it handled here stops
			// KeyDown on this view and its children, and keyboard input never reaches the rest of
			// the screen.
			e.Handled = true;
		}

		#endregion Event Handling
	}
}
