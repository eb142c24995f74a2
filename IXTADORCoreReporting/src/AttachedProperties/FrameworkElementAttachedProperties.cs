/*
 * Lets markup set just the top or left side of an element's Margin from a string, through the
 * attached properties MarginTop and MarginLeft. Each change callback parses the new string as a
 * double and writes it into a copy of the element's current Margin, then assigns that copy back,
 * so the other three sides are kept. A string that does not parse, or a target that is not a
 * FrameworkElement, leaves the margin as it was.
 */
namespace ValbeLia.IxtadorCoreReporting.AttachedProperties
{
    using System.Windows;

    public class FrameworkElementAttachedProperties
    {
        public static readonly DependencyProperty MarginTopProperty =
            DependencyProperty.RegisterAttached("MarginTop", typeof(string), typeof(FrameworkElementAttachedProperties),
                                                new UIPropertyMetadata(OnMarginTopPropertyChanged));

        public static string GetMarginTop(FrameworkElement element)
        {
            return (string)element.GetValue(MarginTopProperty);
        }

        public static void SetMarginTop(FrameworkElement element, string value)
        {
            element.SetValue(MarginTopProperty, value);
        }

        private static void OnMarginTopPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Parsing uses the current culture. For "12", Top becomes 12; for "abc" or null,
            // TryParse returns false and nothing changes.
            if (obj is FrameworkElement element && double.TryParse((string)args.NewValue, out var length))
            {
                // Thickness is a struct, so the margin is read into a local, changed and assigned
                // back; setting element.Margin.Top directly would not compile.
                var margin = element.Margin;
                margin.Top = length;
                element.Margin = margin;
            }
        }

        public static readonly DependencyProperty MarginLeftProperty =
            DependencyProperty.RegisterAttached("MarginLeft", typeof(string), typeof(FrameworkElementAttachedProperties),
                new UIPropertyMetadata(OnMarginLeftPropertyChanged));

        public static string GetMarginLeft(FrameworkElement element)
        {
            return (string)element.GetValue(MarginLeftProperty);
        }

        public static void SetMarginLeft(FrameworkElement element, string value)
        {
            element.SetValue(MarginLeftProperty, value);
        }

        private static void OnMarginLeftPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
                // Same steps as the top callback, but they write the Left side only.
                if (obj is FrameworkElement element && double.TryParse((string)args.NewValue, out var length))
                {
                    var margin = element.Margin;
                    margin.Left = length;
                    element.Margin = margin;
                }
        }
    }
}
