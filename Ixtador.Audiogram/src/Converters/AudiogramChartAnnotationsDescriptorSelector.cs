using System.Diagnostics.CodeAnalysis;
using Ixtador.Audiogram.Enums;
using Telerik.Windows.Controls.ChartView;

namespace Ixtador.Audiogram.Converters
{
    /// <summary>
    /// Selects the appropriate <see cref="ChartAnnotationDescriptor"/> for the specified context.
    /// </summary>
    /// <seealso cref="Telerik.Windows.Controls.ChartView.ChartAnnotationDescriptorSelector" />
    public class AudiogramChartAnnotationsDescriptorSelector : ChartAnnotationDescriptorSelector
    {
        /// <summary>
        /// Gets or sets the annotation descriptor to use for annotating the grid lines that live on the bottom axis.
        /// </summary>
        /// <value>
        /// The annotation descriptor for the bottom grid line.
        /// </value>
        public ChartAnnotationDescriptor BottomAxisGridLineAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the annotation descriptor to use for annotating the grid lines that live on the top axis.
        /// </summary>
        /// <value>
        /// The annotation descriptor for the top grid line.
        /// </value>
        public ChartAnnotationDescriptor TopAxisGridLineAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the annotation descriptor to use for annotating the grid lines that live on the left axis.
        /// </summary>
        /// <value>
        /// The annotation descriptor for the left grid line.
        /// </value>
        public ChartAnnotationDescriptor LeftAxisGridLineAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the annotation descriptor to use for annotating the grid lines that live on the right axis.
        /// </summary>
        /// <value>
        /// The annotation descriptor for the right grid line.
        /// </value>
        public ChartAnnotationDescriptor RightAxisGridLineAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the annotation descriptor to use for annotating the ticks that live on the left axis.
        /// </summary>
        /// <value>
        /// The annotation descriptor for the left tick axis.
        /// </value>
        public ChartAnnotationDescriptor LeftTickLabelAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the annotation descriptor to use for annotating the ticks that live on the top axis.
        /// </summary>
        /// <value>
        /// The annotation descriptor for the top tick axis.
        /// </value>
        public ChartAnnotationDescriptor TopTickLabelAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the annotation descriptor to use for annotating the grid ticks that live on the bottom axis.
        /// </summary>
        /// <value>
        /// The annotation descriptor for the bottom tick axis.
        /// </value>
        public ChartAnnotationDescriptor BottomTickLabelAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the annotation descriptor to use for annotating the grid ticks that live on the right axis.
        /// </summary>
        /// <value>
        /// The annotation descriptor for the right tick axis.
        /// </value>
        public ChartAnnotationDescriptor RightTickLabelAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the annotation descriptor to use for annotating the axis labels.
        /// </summary>
        /// <value>
        /// The annotation descriptor for an axis label.
        /// </value>
        public ChartAnnotationDescriptor AxisLabelAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the vertical crosshair annotation descriptor.
        /// </summary>
        /// <value>
        /// The vertical crosshair annotation descriptor.
        /// </value>
        public ChartAnnotationDescriptor VerticalCrosshairAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the horizontal crosshair annotation descriptor.
        /// </summary>
        /// <value>
        /// The horizontal crosshair annotation descriptor.
        /// </value>
        public ChartAnnotationDescriptor HorizontalCrosshairAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the mask level annotation descriptor.
        /// </summary>
        /// <value>
        /// The masking level annotation descriptor.
        /// </value>
        public ChartAnnotationDescriptor MaskingLevelAnnotationDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the information icon annotation descriptor.
        /// </summary>
        /// <value>
        /// The information icon annotation descriptor.
        /// </value>
        public ChartAnnotationDescriptor InfoIconAnnotationDescriptor { get; set; }

        /// <summary>
        /// Selects the descriptor based on the specified context from the specified provider.
        /// </summary>
        /// <param name="provider">The provider from which to search for the descriptor.</param>
        /// <param name="context">The context to use for search operation of the descriptor.</param>
        /// <returns>
        /// The descriptor that is selected according to the specified context.
        /// </returns>
        public override ChartAnnotationDescriptor SelectDescriptor(ChartAnnotationsProvider provider, object context)
        {
            // Crosshairs are tested first; the masking flag wins over the axis.
            if (context is CrosshairsGridLineAnnotationModel crosshairsGridLine)
            {
                if (crosshairsGridLine.IsMasking)
                {
                    return MaskingLevelAnnotationDescriptor;
                }
                else if (crosshairsGridLine.Axis == AudiogramGridLineAxis.Bottom)
                {
                    // A crosshair on the bottom axis marks a frequency and so is drawn as a
                    // vertical line; every other axis yields the horizontal crosshair.
                    return VerticalCrosshairAnnotationDescriptor;
                }

                return HorizontalCrosshairAnnotationDescriptor;
            }

            // Grid lines do not derive from the label models, so their position among these checks
            // does not matter for them.
            if (context is AudiogramGridLineAnnotationModel gridLine)
            {
                switch (gridLine.Axis)
                {
                    case AudiogramGridLineAxis.Left:
                        return LeftAxisGridLineAnnotationDescriptor;

                    case AudiogramGridLineAxis.Bottom:
                    // Any unrecognised axis falls back to the bottom descriptor.
                    default:
                        return BottomAxisGridLineAnnotationDescriptor;

                    case AudiogramGridLineAxis.Right:
                        return RightAxisGridLineAnnotationDescriptor;

                    case AudiogramGridLineAxis.Top:
                        return TopAxisGridLineAnnotationDescriptor;
                }
            }

            // Must stay ahead of the plain label check because the icon model derives from
            // AudiogramLabelAnnotationModel; otherwise icons would get the axis label descriptor.
            if (context is AudiogramIconLabelAnnotationModel)
            {
                return InfoIconAnnotationDescriptor;
            }

            // Tick labels also derive from the label model, so this check must likewise precede
            // the plain label check.
            if (context is AudiogramTickLabelAnnotationModel tickLabel)
            {
                switch (tickLabel.Axis)
                {
                    case AudiogramGridLineAxis.Left:
                        return LeftTickLabelAnnotationDescriptor;

                    case AudiogramGridLineAxis.Bottom:
                    default:
                        return BottomTickLabelAnnotationDescriptor;

                    case AudiogramGridLineAxis.Right:
                        return RightTickLabelAnnotationDescriptor;

                    case AudiogramGridLineAxis.Top:
                        return TopTickLabelAnnotationDescriptor;
                }
            }

            // Need to keep this below the other AudiogramLabelAnnotationModel* models because they derive from this
            if (context is AudiogramLabelAnnotationModel)
            {
                return AxisLabelAnnotationDescriptor;
            }

            // Any context that matches none of the models is handed to the base selector.
            return base.SelectDescriptor(provider, context);
        }
    }
}
