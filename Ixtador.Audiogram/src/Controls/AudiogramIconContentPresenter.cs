using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixtador.Audiogram.Converters;

namespace Ixtador.Audiogram.Controls
{
    /// <summary>
    /// Used to display an <see cref="SymbolNameToPathStyleConverter"/> with the correct symbol resource.
    /// </summary>
    /// <remarks>
    /// This <see cref="ContentPresenter"/> can be changed to a different <see cref="ContentControl" /> if we don't need the template switching logic.
    /// </remarks>
    public class AudiogramIconContentPresenter : ContentPresenter
    {
        /// <summary>
        /// Defaults to null, so templates that use it must cope with no brush being set.
        /// </summary>
        public static readonly DependencyProperty SecondarySymbolBrushProperty =
            DependencyProperty.Register("SecondarySymbolBrush",
              typeof(Brush), typeof(AudiogramIconContentPresenter), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSecondaryProperty =
            DependencyProperty.Register("IsSecondary",
              typeof(bool), typeof(AudiogramIconContentPresenter), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the secondary symbol brush.
        /// </summary>
        /// <value>
        /// The secondary symbol brush.
        /// </value>
        public Brush SecondarySymbolBrush
        {
            get => (Brush)GetValue(SecondarySymbolBrushProperty);
            set => SetValue(SecondarySymbolBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is displaying a secondary icon.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a secondary icon; otherwise, <c>false</c>.
        /// </value>
        public bool IsSecondary
        {
            get => (bool)GetValue(IsSecondaryProperty);
            set => SetValue(IsSecondaryProperty, value);
        }
    }
}
