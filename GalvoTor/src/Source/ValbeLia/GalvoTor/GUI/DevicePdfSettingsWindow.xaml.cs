namespace ValbeLia.Source.ValbeLia.GalvoTor.GUI
{
	using System.Windows;
	using System.Windows.Threading;

	/// <summary>
	/// Interaction logic for DevicePdfSettingsWindow.xaml
	/// </summary>
	public partial class DevicePdfSettingsWindow : Window
	{
		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DevicePdfSettingsWindow"/> class. 
		/// </summary>
		public DevicePdfSettingsWindow()
		{
			this.InitializeComponent();
			// The view model's command bindings serve the window's buttons.
			this.DataContextChanged += (sender, e) => this.CommandBindings.AddRange(((DevicePdfSettingsViewModel)e.NewValue).CommandBindings);
		}

		#endregion

		#region Public Methods

		public void RequestBringToFront()
		{
			// Activation is marshalled onto the window's own dispatcher, so this method can be
			// called from any thread.
			this.Dispatcher?.Invoke(DispatcherPriority.Normal, new System.Action(this.BringToFront));
		}
		
		private void BringToFront()
		{
			this.Activate();
		}

		#endregion
	}
}
