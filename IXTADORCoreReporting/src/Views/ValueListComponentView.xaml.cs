/*
 * Code-behind for a user control with an ItemsSource dependency property and a grid-lines
 * visibility setting. The visibility is registered as an attached property, and its change
 * callback copies the new value into a plain field behind GridLinesVisibility. Setting
 * GridLinesVisibility directly writes only that field and bypasses the dependency property system.
 * The field starts as Hidden.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCoreReporting.Views
{
	/// <summary>
	/// Interaction logic for ValueListComponentView.xaml
	/// </summary>
	public partial class ValueListComponentView : UserControl
	{
		#region DependencyProperties
		public object ItemsSource
		{
			get { return GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public Visibility GridLinesVisibility
		{
			get { return gridLinesVisibility; }
			set { gridLinesVisibility = value; }
		}

		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register("ItemsSource", typeof(object), typeof(ValueListComponentView), new FrameworkPropertyMetadata());

		public static DependencyProperty GridLinesVisibilityProperty =
				DependencyProperty.RegisterAttached("GridLinesVisibility",
				typeof(Visibility), typeof(ValueListComponentView),
				new PropertyMetadata(OnGridLinesVisibile));

		/// <summary>
		/// On any other element type the cast gives null, so the type check must come before the
		/// assignment; there it throws instead.
		/// </summary>
		static void OnGridLinesVisibile(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			ValueListComponentView valueListComponentView = dependencyObject as ValueListComponentView;

			if (!(dependencyObject is ValueListComponentView))
				throw new Exception("GridLinesVisibilityProperty attached property only works on a ValueListComponentView type.");

			valueListComponentView.GridLinesVisibility = (Visibility)e.NewValue;
		}
		#endregion

		private Visibility gridLinesVisibility = Visibility.Hidden; 

		#region Constructors
		public ValueListComponentView()
		{
			InitializeComponent();
		}
		#endregion
	}
}
