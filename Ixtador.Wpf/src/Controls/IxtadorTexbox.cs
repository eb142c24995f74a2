using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Ixtador.Wpf.Controls
{
    public class IxtadorTexbox : TextBox
    {
        public static readonly DependencyProperty MaximumLenghtProperty;

        /// <summary>
        /// The property is registered and exposed as int with default 20; this name is
        /// not TextBox.MaxLength and does not limit typed text on its own.
        /// </summary>
        public int MaximumLenght
        {
            get { return (int)GetValue(MaximumLenghtProperty); }
            set { SetValue(MaximumLenghtProperty, value); }
        }

        static IxtadorTexbox()
        {
            MaximumLenghtProperty = DependencyProperty.Register("MaximumLenght", typeof(int), typeof(IxtadorTexbox),
                new UIPropertyMetadata(20));

            // The default style is looked up under this type, so a theme must provide a style for
            // IxtadorTexbox.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxtadorTexbox),
                new FrameworkPropertyMetadata(typeof(IxtadorTexbox)));
        }
    }
}
