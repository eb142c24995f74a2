/*
 * Lets the user drag a component type out of the template component list. When a drag starts on an
 * item whose data context is a TemplateComponentTypeViewModel, that view model becomes the drag
 * data, and the factory builds a preview visual for it from the current template.
 */
using ValbeLia.IxtadorCoreReporting.Interfaces;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.DragDrop;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// Logique d'interaction pour TemplateComponentsView.xaml
    /// </summary>
    public partial class TemplateComponentsView : UserControl
    {
        public TemplateComponentsView()
        {
            InitializeComponent();
            // Registered after InitializeComponent because the named list box exists only once the
            // XAML has loaded.
            DragDropManager.AddDragInitializeHandler(TemplateComponentsListBox, OnDragInitialize);
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            //first create a drag visual
            TemplateComponentTypeViewModel reportComponentTypeViewModel =
                ((FrameworkElement)args.OriginalSource).DataContext as TemplateComponentTypeViewModel;

            // The view expects a TemplateComponentsViewModel as its DataContext; a null or
            // different DataContext makes this line throw.
            ITemplate template = ((TemplateComponentsViewModel)DataContext).Template;

            args.AllowedEffects = DragDropEffects.All;

            // A drag that starts outside a component item carries no data and no custom visual.
            if (reportComponentTypeViewModel != null)
            {
                args.Data = reportComponentTypeViewModel;

                args.DragVisual = TemplateComponentsFactory.CreateComponentDragVisual(reportComponentTypeViewModel.ComponentType, template);
                // The grab point becomes the offset, e.g. grabbing an item at (12, 5) gives an
                // offset of (12, 5).
                args.DragVisualOffset = new System.Windows.Point(0 + args.RelativeStartPoint.X, 0 + args.RelativeStartPoint.Y);
            }
        }
    }
}
