/*
 * Defines a templated symbol control and a data template that carries the same drawing settings.
 * The control keeps stroke, fill, style, alignment, scale and view-box size as dependency
 * properties with defaults, so they can be bound and styled. Its default style key is its own
 * type, so a theme dictionary must supply the template that draws the symbol. The data template
 * holds the same settings plus a geometry, but as ordinary properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixtador.Wpf.Controls
{
    /// <summary>
    /// Without a style keyed to this type in a theme dictionary, the control has no template and
    /// renders nothing.
    /// </summary>
    public class AudiometrySymbolControl : Control
    {
        /// <summary>
        /// These are assigned in the static constructor, which runs before any instance can call
        /// GetValue or SetValue on them.
        /// </summary>
        public static readonly DependencyProperty PathStrokeColorProperty;
        public static readonly DependencyProperty PathStrokeThicknessProperty;
        public static readonly DependencyProperty PathFillColorProperty;
        public static readonly DependencyProperty SymbolStyleProperty;
        public static readonly DependencyProperty SymbolHorizontalAlignmentProperty;
        public static readonly DependencyProperty SymbolVerticalAlignmentProperty;
        public static readonly DependencyProperty ScaleProperty;
        public static readonly DependencyProperty TemplateViewBoxWidthProperty;
        public static readonly DependencyProperty TemplateViewBoxHeightProperty;

        /// <summary>
        /// The 16 by 16 size is the default for TemplateViewBoxWidth and TemplateViewBoxHeight.
        /// </summary>
        public const double TemplateSymbolHeight = 16.0;
        public const double TemplateSymbolWith = 16.0;

        public Brush PathStrokeColor
        {
            get { return (Brush)GetValue(PathStrokeColorProperty); }
            set { SetValue(PathStrokeColorProperty, value); }
        }

        public double PathStrokeThickness
        {
            get { return (double)GetValue(PathStrokeThicknessProperty); }
            set { SetValue(PathStrokeThicknessProperty, value); }

        }
        public Brush PathFillColor
        {
            get { return (Brush)GetValue(PathFillColorProperty); }
            set { SetValue(PathFillColorProperty, value); }
        }

        public Style SymbolStyle
        {
            get { return (Style)GetValue(SymbolStyleProperty); }
            set { SetValue(SymbolStyleProperty, value); }

        }

        public HorizontalAlignment SymbolHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(SymbolHorizontalAlignmentProperty); }
            set { SetValue(SymbolHorizontalAlignmentProperty, value); }
        }

        public VerticalAlignment SymbolVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(SymbolVerticalAlignmentProperty); }
            set { SetValue(SymbolVerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// There is no coercion or validation, so zero or negative values are stored as given.
        /// </summary>
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }

        }

        public double TemplateViewBoxWidth
        {
            get { return (double)GetValue(TemplateViewBoxWidthProperty); }
            set { SetValue(TemplateViewBoxWidthProperty, value); }

        }

        public double TemplateViewBoxHeight
        {
            get { return (double)GetValue(TemplateViewBoxHeightProperty); }
            set { SetValue(TemplateViewBoxHeightProperty, value); }

        }

        static AudiometrySymbolControl()
        {
            // Brushes.Blue and Brushes.Transparent are frozen, so one default instance is shared
            // by every control.
            PathStrokeColorProperty = DependencyProperty.Register("PathStrokeColor", typeof(Brush), typeof(AudiometrySymbolControl),
                new UIPropertyMetadata(Brushes.Blue));
            PathStrokeThicknessProperty = DependencyProperty.Register("PathStrokeThickness", typeof(double), typeof(AudiometrySymbolControl),
                new UIPropertyMetadata(2.0));
            PathFillColorProperty = DependencyProperty.Register("PathFillColor", typeof(Brush), typeof(AudiometrySymbolControl),
                new UIPropertyMetadata(Brushes.Transparent));
            // With a null default, no style is applied to the symbol until one is set or bound.
            SymbolStyleProperty = DependencyProperty.Register("SymbolStyle", typeof(Style), typeof(AudiometrySymbolControl),
                new UIPropertyMetadata(null));
            SymbolHorizontalAlignmentProperty = DependencyProperty.Register("SymbolHorizontalAlignment", typeof(HorizontalAlignment), typeof(AudiometrySymbolControl),
                new UIPropertyMetadata(HorizontalAlignment.Center));
            SymbolVerticalAlignmentProperty = DependencyProperty.Register("SymbolVerticalAlignment", typeof(VerticalAlignment), typeof(AudiometrySymbolControl),
                new UIPropertyMetadata(VerticalAlignment.Center));
            ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(AudiometrySymbolControl),
                new UIPropertyMetadata(1.0));
            TemplateViewBoxWidthProperty = DependencyProperty.Register("TemplateViewBoxWidth", typeof(double), typeof(AudiometrySymbolControl),
                new UIPropertyMetadata(TemplateSymbolWith));
            TemplateViewBoxHeightProperty = DependencyProperty.Register("TemplateViewBoxHeight", typeof(double), typeof(AudiometrySymbolControl),
                new UIPropertyMetadata(TemplateSymbolHeight));

            // This makes WPF look up the default style under this control's own type rather than
            // the Control base type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AudiometrySymbolControl),
                new FrameworkPropertyMetadata(typeof(AudiometrySymbolControl)));
        }

        public AudiometrySymbolControl()
        {
        }
    }

    /// <summary>
    /// The properties here raise no change notification and have no defaults of their own. Doubles
    /// start at 0, brushes, style and geometry at null, and alignments at Left and Top. This
    /// differs from the control's Center alignments and 16 by 16 view box.
    /// </summary>
    public class AudiometrySymbolDataTemplate : DataTemplate
    {
        public Brush PathStrokeColor
        {
            get { return pathStrokeColor; }
            set { pathStrokeColor = value; }
        }

        public double PathStrokeThickness { get; set; }

        public Brush PathFillColor { get; set; }

        public Style SymbolStyle { get; set; }

        public HorizontalAlignment SymbolHorizontalAlignment { get; set; }

        public VerticalAlignment SymbolVerticalAlignment { get; set; }

        public double TemplateViewBoxWidth { get; set; }

        public double TemplateViewBoxHeight { get; set; }

        /// <summary>
        /// Stores only the reference it is given; nothing here copies or freezes the geometry.
        /// </summary>
        public Geometry SymbolPath
        {
            get { return symbolPath; }
            set { symbolPath = value; }
        }

        private Brush pathStrokeColor;
        private Geometry symbolPath;
    }
}
