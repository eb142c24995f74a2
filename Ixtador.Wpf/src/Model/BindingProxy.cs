using System.Windows;

namespace Ixtador.Wpf.Model {
	/// <summary>
	/// Being a Freezable, an instance placed in resources inherits the DataContext, so bindings
	/// from places outside the visual tree can reach it through Data.
	/// </summary>
	public class BindingProxy : Freezable {
		#region Overrides of Freezable

		/// <summary>
		/// Freezable needs this to create copies when cloning or freezing.
		/// </summary>
		protected override Freezable CreateInstanceCore() {
			return new BindingProxy();
		}

		#endregion

		public object Data {
			get { return GetValue(DataProperty); }
			set { SetValue(DataProperty, value); }
		}

		// Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty DataProperty =
			DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
	}
}
