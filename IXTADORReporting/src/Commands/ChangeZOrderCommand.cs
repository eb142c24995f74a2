/*
 * Changes the stacking order of the selected diagram shapes in one of four ways, chosen by a
 * ZOrderOptions value passed as the command parameter. Shapes fall into sections: shapes with no
 * parent container form the body, and children of the first and last container shapes form the
 * header and footer. Execute reads the ZIndex bounds once and then moves each selected shape
 * within its own section, shifting the siblings it passes over by one in the other direction.
 * CanExecute uses PageShapes to allow a move only when a selected shape's section holds at least
 * two shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValbeLia.BrisaLor.AttachedProperties;
using ValbeLia.BrisaLor.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;

namespace ValbeLia.BrisaLor.Commands
{
    public class ChangeZOrderCommand : RadDiagramSelectionChangedBasedCommand, ICommand
    {
        /// <summary>
        /// A single shape in a section has nothing to move past, so a section needs at least this
        /// many shapes.
        /// </summary>
        private const int MinimumSectionShapes = 2;

        /// <summary>
        /// Takes a snapshot of the diagram's shapes split by section and notes which sections hold
        /// a selected shape; CanExecute builds a new one on each call.
        /// </summary>
        public class PageShapes
        {
            public PageShapes(RadDiagram radDiagram)
            {
                HeaderShapes = new List<RadDiagramShape>();
                BodyShapes = new List<RadDiagramShape>();
                FooterShapes = new List<RadDiagramShape>();

                ShapeCollection shapes = radDiagram?.Shapes;
                if (shapes == null || !shapes.Any()) return;

                BodyShapes = shapes.OfType<RadDiagramShape>().Where(s => s.ParentContainer == null).ToList();
                List<RadDiagramContainerShape> containerShapes = shapes.OfType<RadDiagramContainerShape>().ToList();
                // Header and footer children are told apart by comparing each parent's Items with
                // those of the first and last container shape in Shapes. With only one container
                // shape, the two lists are the same.
                HeaderShapes = shapes.OfType<RadDiagramShape>().Where(s => s.ParentContainer != null && s.ParentContainer.Items.Equals(containerShapes.First().Items)).ToList();
                FooterShapes = shapes.OfType<RadDiagramShape>().Where(s => s.ParentContainer != null && s.ParentContainer.Items.Equals(containerShapes.Last().Items)).ToList();

                IEnumerable<object> selectedItems = radDiagram.SelectedItems;
                if (selectedItems == null) return;

                foreach (object item in selectedItems)
                {
                    // Each selected item is mapped to its generated diagram item before the
                    // section lists are searched, and one selection can mark more than one
                    // section.
                    RadDiagramItem container = radDiagram.ContainerGenerator.ContainerFromItem(item);
                    if (HeaderShapes.Contains<RadDiagramItem>(container)) IsHeaderShapeSelected = true;
                    if (BodyShapes.Contains<RadDiagramItem>(container)) IsBodyShapeSelected = true;
                    if (FooterShapes.Contains<RadDiagramItem>(container)) IsFooterShapeSelected = true;
                }
            }

            public List<RadDiagramShape> HeaderShapes { get; }
            public List<RadDiagramShape> BodyShapes { get; }
            public List<RadDiagramShape> FooterShapes { get; }
            public bool IsHeaderShapeSelected { get; }
            public bool IsBodyShapeSelected { get; }
            public bool IsFooterShapeSelected { get; }
        }

        public void Execute(object parameter)
        {
            if (RadDiagram == null) return;

            List<RadDiagramShape> allBodyShapes = RadDiagram.Shapes.OfType<RadDiagramShape>().Where(s => s.ParentContainer == null).ToList();
            // Execute returns when there are no body shapes, even if a header or footer shape is
            // selected.
            if (!allBodyShapes.Any()) return;

            // The floor is the lowest ZIndex over every shape, header and footer children
            // included, and both send operations use it in every section. The ceiling is the
            // highest body ZIndex. For example, body indexes 2, 3 and 5 plus a header child at 1
            // give a floor of 1 and a ceiling of 5.
            int minBodyIndex = RadDiagram.Shapes.OfType<RadDiagramShape>().Min(shape => shape.ZIndex);
            int maxBodyIndex = allBodyShapes.Any() ? allBodyShapes.Max(s => s.ZIndex) : minBodyIndex;

            // Bring forward handles the topmost selected shape first, so adjacent selected shapes
            // don't swap back with each other.
            IEnumerable<object> selectedItems = Equals(parameter, ZOrderOptions.BringForward)
                ? RadDiagram.SelectedItems.OrderByDescending(i => RadDiagram.ContainerGenerator.ContainerFromItem(i)?.ZIndex ?? int.MinValue).ToList()
                : RadDiagram.SelectedItems;

            foreach (object item in selectedItems)
            {
                RadDiagramItem container = RadDiagram.ContainerGenerator.ContainerFromItem(item);
                if (container == null) continue;

                // For a header or footer child this is the highest ZIndex in that section. For a
                // body shape it is the floor, which the body branches below ignore.
                int maxContainerIndex = GetMaximumContainerIndex(container, minBodyIndex);

                // The parameter must be a boxed ZOrderOptions, or this cast throws.
                switch ((ZOrderOptions)parameter)
                {
                    case ZOrderOptions.BringForward:
                        BringForward(container, maxContainerIndex, allBodyShapes, maxBodyIndex);
                        break;
                    case ZOrderOptions.BringToFront:
                        BringToFront(container, maxContainerIndex, allBodyShapes, maxBodyIndex);
                        break;
                    case ZOrderOptions.SendBackward:
                        SendBackward(container, minBodyIndex, allBodyShapes);
                        break;
                    case ZOrderOptions.SendToBack:
                        SendToBack(container, minBodyIndex, allBodyShapes);
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the sections from the diagram on every call, so the result reflects the ZIndex
        /// changes made for earlier selected items.
        /// </summary>
        private int GetMaximumContainerIndex(RadDiagramItem container, int minimumIndex)
        {
            List<RadDiagramContainerShape> containerShapes = RadDiagram.Shapes.OfType<RadDiagramContainerShape>().ToList();
            List<RadDiagramShape> headerSiblings = RadDiagram.Shapes.OfType<RadDiagramShape>().Where(s => s.ParentContainer != null && s.ParentContainer.Items.Equals(containerShapes.First().Items)).ToList();
            List<RadDiagramShape> footerSiblings = RadDiagram.Shapes.OfType<RadDiagramShape>().Where(s => s.ParentContainer != null && s.ParentContainer.Items.Equals(containerShapes.Last().Items)).ToList();

            if (headerSiblings.Contains<RadDiagramItem>(container)) return headerSiblings.Max(s => s.ZIndex);
            if (footerSiblings.Contains<RadDiagramItem>(container)) return footerSiblings.Max(s => s.ZIndex);
            return minimumIndex;
        }

        private void BringForward(IDiagramItem container, int maximumContainerIndex, IEnumerable<RadDiagramShape> bodyShapes, int maximumBodyIndex)
        {
            // Moves the shape up one step by swapping with the sibling at the next index. With A
            // at 3 and B at 4, B drops to 3 and A rises to 4.
            int nextIndex = container.ZIndex + 1;
            if (((IContainerChild)container).ParentContainer == null)
            {
                if (container.ZIndex.Equals(maximumBodyIndex)) return;
                foreach (RadDiagramShape shape in bodyShapes)
                {
                    if (!shape.Equals(container) && shape.ZIndex == nextIndex) shape.ZIndex -= 1;
                }
            }
            else
            {
                if (container.ZIndex.Equals(maximumContainerIndex)) return;
                // A container child's siblings are reached through its parent's items and mapped
                // to diagram items, so the swap stays inside that section.
                foreach (object item in ((IContainerChild)container).ParentContainer.Items)
                {
                    var sibling = RadDiagram.ContainerGenerator.ContainerFromItem(item);
                    if (!sibling.Equals(container) && sibling.ZIndex == nextIndex) sibling.ZIndex -= 1;
                }
            }
            container.ZIndex += 1;
        }
        /// <summary>
        /// Every other sibling at or above the current index drops one, then the shape climbs to
        /// the section maximum. With A at 2, B at 3 and C at 4, A ends at 4, B at 2 and C at 3.
        /// </summary>
        private void BringToFront(IDiagramItem container, int maximumContainerIndex, IEnumerable<RadDiagramShape> radDiagramShapes, int maximumBodyIndex)
        {
            int currentIndex = container.ZIndex;
            if (((IContainerChild)container).ParentContainer == null)
            {
                if (container.ZIndex.Equals(maximumBodyIndex)) return;
                foreach (RadDiagramShape shape in radDiagramShapes)
                {
                    if (!shape.Equals(container) && shape.ZIndex >= currentIndex) shape.ZIndex -= 1;
                }
                while (container.ZIndex < maximumBodyIndex) container.ZIndex += 1;
            }
            else
            {
                if (container.ZIndex.Equals(maximumContainerIndex)) return;
                foreach (object item in ((IContainerChild)container).ParentContainer.Items)
                {
                    var sibling = RadDiagram.ContainerGenerator.ContainerFromItem(item);
                    if (!sibling.Equals(container) && sibling.ZIndex >= currentIndex) sibling.ZIndex -= 1;
                }
                while (container.ZIndex < maximumContainerIndex) container.ZIndex += 1;
            }
        }

        /// <summary>
        /// Works like BringForward in the other direction: the shape steps down one and the sibling
        /// it lands on moves up one. A shape already at the floor is left alone.
        /// </summary>
        private void SendBackward(IDiagramItem container, int minimumIndex, IEnumerable<RadDiagramShape> radDiagramShapes)
        {
            int currentIndex = container.ZIndex;
            if (currentIndex.Equals(minimumIndex)) return;
            container.ZIndex -= 1;
            if (((IContainerChild)container).ParentContainer == null)
            {
                foreach (RadDiagramShape shape in radDiagramShapes)
                {
                    if (!shape.Equals(container) && shape.ZIndex == container.ZIndex) shape.ZIndex += 1;
                }
            }
            else
            {
                foreach (object item in ((IContainerChild)container).ParentContainer.Items)
                {
                    var sibling = RadDiagram.ContainerGenerator.ContainerFromItem(item);
                    if (!sibling.Equals(container) && sibling.ZIndex == container.ZIndex) sibling.ZIndex += 1;
                }
            }
        }

        /// <summary>
        /// Drops the shape to the floor, then raises by one every sibling that was at or below its
        /// old index. With a floor of 1 and A at 1, B at 2 and C at 3, sending C back gives C 1, A
        /// 2 and B 3, and shapes above C's old index keep their values.
        /// </summary>
        private void SendToBack(IDiagramItem container, int minimumIndex, IEnumerable<RadDiagramShape> radDiagramShapes)
        {
            int currentIndex = container.ZIndex;
            if (((IContainerChild)container).ParentContainer == null)
            {
                if (container.ZIndex.Equals(minimumIndex)) return;
                while (container.ZIndex > minimumIndex) container.ZIndex -= 1;
                foreach (RadDiagramShape shape in radDiagramShapes)
                {
                    if (!shape.Equals(container) && shape.ZIndex <= currentIndex) shape.ZIndex += 1;
                }
            }
            else
            {
                if (container.ZIndex.Equals(minimumIndex)) return;
                while (container.ZIndex > minimumIndex) container.ZIndex -= 1;
                foreach (object item in ((IContainerChild)container).ParentContainer.Items)
                {
                    var sibling = RadDiagram.ContainerGenerator.ContainerFromItem(item);
                    if (!sibling.Equals(container) && sibling.ZIndex <= currentIndex) sibling.ZIndex += 1;
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            if (RadDiagram == null) return false;

            bool header = false, footer = false;
            if (RadDiagram.SelectedItem != null)
            {
                // The command is disabled when the selected item is the header or footer container
                // view model itself, which is recognised by its Content text.
                var vm = RadDiagram.SelectedItem as TemplateEditorContainerNodeViewModel;
                if (vm != null)
                {
                    header = vm.Content.Equals("Header");
                    footer = vm.Content.Equals("Footer");
                }
            }

            if (header || footer || !RadDiagram.SelectedItems.Any()) return false;
            var pageShapes = new PageShapes(RadDiagram);

            // The command is enabled when any selected shape sits in a section with at least two
            // shapes, even if other selected shapes are alone in their sections.
            return (pageShapes.IsHeaderShapeSelected && pageShapes.HeaderShapes.Count >= MinimumSectionShapes) ||
                   (pageShapes.IsBodyShapeSelected && pageShapes.BodyShapes.Count >= MinimumSectionShapes) ||
                   (pageShapes.IsFooterShapeSelected && pageShapes.FooterShapes.Count >= MinimumSectionShapes);
        }
    }
}
