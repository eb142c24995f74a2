/*
 * Lets a Control run an ICommand on double-click. The Command attached property holds the command.
 * Attaching the behavior, or setting Command on the behavior itself, subscribes OnMouseDoubleClick
 * to the associated control's MouseDoubleClick event. That handler reads the command from the
 * behavior and executes it with a null parameter.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

#endregion

namespace ValbeLia.IxtadorCoreReporting.AttachedProperties
{
	public class MouseDoubleClickBehavior : Behavior<Control>
	{
		public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
				"Command", typeof(ICommand), typeof(MouseDoubleClickBehavior), new UIPropertyMetadata(OnCommandPropertyChanged));


		public static ICommand GetCommand(DependencyObject element)
		{
			return (ICommand)element.GetValue(CommandProperty);
		}

		public static void SetCommand(DependencyObject element, ICommand value)
		{
			element.SetValue(CommandProperty, value);
		}


		private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Only a MouseDoubleClickBehavior is attached here; setting Command on any other
			// element leaves the cast null and subscribes nothing.
			var behavior = d as MouseDoubleClickBehavior;
			if (behavior != null)
			{
				behavior.Attach();
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			Attach();
		}

		public void Attach()
		{
			if (AssociatedObject != null)
			{
				// Removing before adding keeps a single subscription when Attach runs from both
				// OnAttached and a property change, so one double-click executes the command once.
				AssociatedObject.MouseDoubleClick -= OnMouseDoubleClick;
				AssociatedObject.MouseDoubleClick += OnMouseDoubleClick;
			}
		}

		private void OnMouseDoubleClick(object sender, MouseButtonEventArgs args)
		{
			var command = GetCommand(this);
			command?.Execute(null);
		}
	}
}
