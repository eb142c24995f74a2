/*
 * Builds a fixed-size WPF preview of a report component for dragging onto a template. The preview
 * is filled with design-time data and sized from the component's default dimensions times the
 * static ScalingFactor.
 */
using System.Windows;
using ValbeLia.BrisaLor.Views;

using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Reports;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.BrisaLor
{
    public class TemplateComponentsFactory
    {
        public static double ScalingFactor { get; set; }

        public static double ScalingFactorX { get; set; }

        public static double ScalingFactorY { get; set; }


        public static FrameworkElement CreateComponentDragVisual(IReportComponentType componentType, ITemplate template)
        {
            var configuration = new TemplateComponentConfiguration(template.Configuration, componentType);
            var viewModel = new TemplateComponentDragVisualViewModel(configuration, componentType);

            var componentContent = componentType.CreateReportComponentVisual(IxtadorCoreReporting.ReportingFactory.Instance.DesignTimeDataProvider);

            var view = new TemplateComponentDragVisualView() { DataContext = viewModel };

            view.ComponentContent.Content = componentContent;

            // For example, DefaultWidth 200, DefaultHeight 100 and ScalingFactor 0.5 give 100 by
            // 50. ScalingFactor is 0 until set, giving a zero-size visual, and a negative product
            // makes Size throw ArgumentException.
            var desiredSize = new Size(componentType.DefaultWidth * ScalingFactor, componentType.DefaultHeight * ScalingFactor);
            // The view isn't in a visual tree yet, so measure, arrange and update force a layout
            // pass before it is shown.
            view.Measure(desiredSize);
            view.Arrange(new Rect(desiredSize));
            view.UpdateLayout();

            // Equal minimum and maximum lock the size so a later layout can't stretch or shrink
            // the preview.
            view.MinHeight = desiredSize.Height;
            view.MaxHeight = desiredSize.Height;
            view.MinWidth = desiredSize.Width;
            view.MaxWidth = desiredSize.Width;

            return view;
        }
    }
}
