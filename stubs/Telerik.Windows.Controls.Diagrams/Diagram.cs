// Stand-in for Telerik UI for WPF's diagram control (namespaces Telerik.Windows.Controls and
// Telerik.Windows.Controls.Diagrams, not served here). The diagram is a renderer: a plain WPF items
// control on a canvas that makes one shape for each node of its graph source, with the selection,
// events, services and delete command that the project's code uses. It draws no adorners and has no
// interactive dragging, resizing or connection tools; clicking a shape selects it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>Shows the nodes of GraphSource as shapes on a canvas.</summary>
    public class RadDiagram : ItemsControl
    {
        /// <summary>
        /// Only an IObservableGraphSource fills this stub, and only with its Items; its links never
        /// appear. Telerik's diagram also shows the nodes of a plain IGraphSource and draws the
        /// graph's links as connections between the shapes.
        /// </summary>
        public static readonly DependencyProperty GraphSourceProperty =
            DependencyProperty.Register("GraphSource", typeof(object), typeof(RadDiagram),
                new PropertyMetadata(null, (d, e) => ((RadDiagram)d).ItemsSource = (e.NewValue as IObservableGraphSource)?.Items));

        private readonly List<object> selectedItems = new List<object>();
        private object itemToContain;

        public RadDiagram()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
            ContainerGenerator = new DiagramContainerGenerator(ItemContainerGenerator);
            ServiceLocator = new DiagramServiceLocator();
            ServiceLocator.Register<ISelectionService<IDiagramItem>>(new SelectionService());
            ServiceLocator.Register<IToolService>(new ToolService());
            ServiceLocator.Register<ISerializationService>(new SerializationService(this));
            ServiceLocator.Register<IDataTransferService>(new DataTransferService(this));
            ServiceLocator.Register<IResizingService>(new ResizingService(this));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, (s, e) => OnDeleteCommandExecutedOverride(s, e)));
        }

        public event SelectionChangedEventHandler SelectionChanged;

        public event EventHandler<DiagramItemsChangedEventArgs> ItemsChanged;

        public event EventHandler<ShapeRoutedEventArgs> ShapeClicked;

        public event EventHandler<ResizeRoutedEventArgs> Resize;

        public object GraphSource
        {
            get { return GetValue(GraphSourceProperty); }
            set { SetValue(GraphSourceProperty, value); }
        }

        public DiagramServiceLocator ServiceLocator { get; }

        public DiagramContainerGenerator ContainerGenerator { get; }

        /// <summary>The selected nodes (the items of the graph source, not their shapes).</summary>
        public IEnumerable<object> SelectedItems => selectedItems.ToList();

        public object SelectedItem => selectedItems.FirstOrDefault();

        /// <summary>The shapes made for the nodes so far.</summary>
        public ShapeCollection Shapes =>
            new ShapeCollection(Items.Cast<object>().Select(ContainerGenerator.ContainerFromItem).OfType<IShape>().ToList());

        internal void RaiseResize(Rect newBounds)
        {
            Resize?.Invoke(this, new ResizeRoutedEventArgs(newBounds));
        }

        internal void OnItemSelectionChanged(RadDiagramItem container, bool isSelected)
        {
            var item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue || isSelected == selectedItems.Contains(item))
            {
                return;
            }
            if (isSelected)
            {
                selectedItems.Add(item);
            }
            else
            {
                selectedItems.Remove(item);
            }
            var changed = new[] { item };
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent,
                isSelected ? new object[0] : changed, isSelected ? changed : new object[0]));
        }

        internal void OnShapeClicked(RadDiagramShape shape, MouseButtonEventArgs e)
        {
            var args = new ShapeRoutedEventArgs(shape);
            ShapeClicked?.Invoke(this, args);
            if (args.Handled)
            {
                return;
            }
            if ((Keyboard.Modifiers & (ModifierKeys.Shift | ModifierKeys.Control)) == 0)
            {
                foreach (var other in Shapes.Where(s => !ReferenceEquals(s, shape)))
                {
                    other.IsSelected = false;
                }
            }
            shape.IsSelected = true;
        }

        /// <summary>Removes the selected nodes from the graph source.</summary>
        protected virtual void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            var source = GraphSource as IObservableGraphSource;
            foreach (var item in SelectedItems)
            {
                var container = ContainerGenerator.ContainerFromItem(item);
                if (container != null)
                {
                    container.IsSelected = false;
                }
                source?.RemoveItem(item);
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            itemToContain = item;
            return item is RadDiagramItem;
        }

        /// <summary>A container shape for a container node, a plain shape for any other node.</summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return itemToContain is IContainerNode ? new RadDiagramContainerShape() : new RadDiagramShape();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is RadDiagramShape shape && !ReferenceEquals(shape, item))
            {
                shape.Content = item;
                shape.SetBinding(RadDiagramShape.PositionProperty, new Binding("Position") { Mode = BindingMode.TwoWay });
                shape.SetBinding(WidthProperty, new Binding("Width") { Mode = BindingMode.TwoWay });
                shape.SetBinding(HeightProperty, new Binding("Height") { Mode = BindingMode.TwoWay });
                shape.SetBinding(Panel.ZIndexProperty, new Binding("ZIndex") { Mode = BindingMode.TwoWay });
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            selectedItems.RemoveAll(item => !Items.Contains(item));
            ItemsChanged?.Invoke(this, new DiagramItemsChangedEventArgs(e.Action, e.NewItems, e.OldItems));
        }
    }

    /// <summary>Maps the diagram's nodes to their shapes and back.</summary>
    public class DiagramContainerGenerator : IContainerGenerator
    {
        private readonly ItemContainerGenerator generator;

        public DiagramContainerGenerator(ItemContainerGenerator generator)
        {
            this.generator = generator;
        }

        public RadDiagramItem ContainerFromItem(object item)
        {
            return generator.ContainerFromItem(item) as RadDiagramItem;
        }

        public object ItemFromContainer(object container)
        {
            var item = container is DependencyObject element ? generator.ItemFromContainer(element) : null;
            return item == DependencyProperty.UnsetValue ? null : item;
        }
    }

    public class RadDiagramShape : RadDiagramItem, IShape, IContainerChild
    {
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(Point), typeof(RadDiagramShape),
                new PropertyMetadata(default(Point), (d, e) =>
                {
                    var shape = (RadDiagramShape)d;
                    var position = (Point)e.NewValue;
                    shape.X = position.X;
                    shape.Y = position.Y;
                }));

        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public IContainerShape ParentContainer { get; set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            (ItemsControl.ItemsControlFromItemContainer(this) as RadDiagram)?.OnShapeClicked(this, e);
        }
    }

    /// <summary>A shape that holds other items: the items of its container node.</summary>
    public class RadDiagramContainerShape : RadDiagramShape, IContainerShape
    {
        private readonly IList items = new ObservableCollection<object>();

        public IList Items => (Content as IContainerNode)?.Items ?? items;
    }
}

namespace Telerik.Windows.Controls.Diagrams
{
    /// <summary>One item on the diagram, placed at X and Y of the canvas (a shape's Position follows them).</summary>
    public abstract class RadDiagramItem : ContentControl, IDiagramItem
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(RadDiagramItem),
                new PropertyMetadata(false, (d, e) => ((RadDiagramItem)d).OnIsSelectedChanged((bool)e.NewValue)));

        public double X
        {
            get { return Canvas.GetLeft(this) is double x && !double.IsNaN(x) ? x : 0; }
            set
            {
                Canvas.SetLeft(this, value);
                if (this is RadDiagramShape shape && shape.Position.X != value)
                {
                    shape.Position = new Point(value, shape.Position.Y);
                }
            }
        }

        public double Y
        {
            get { return Canvas.GetTop(this) is double y && !double.IsNaN(y) ? y : 0; }
            set
            {
                Canvas.SetTop(this, value);
                if (this is RadDiagramShape shape && shape.Position.Y != value)
                {
                    shape.Position = new Point(shape.Position.X, value);
                }
            }
        }

        public int ZIndex
        {
            get { return Panel.GetZIndex(this); }
            set { Panel.SetZIndex(this, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private void OnIsSelectedChanged(bool isSelected)
        {
            (ItemsControl.ItemsControlFromItemContainer(this) as RadDiagram)?.OnItemSelectionChanged(this, isSelected);
        }
    }

    /// <summary>Holds the area that dragged shapes are to stay within (this stand-in has no dragging tool).</summary>
    public class RadDiagramDraggingService : IDraggingService
    {
        public RadDiagramDraggingService(RadDiagram diagram)
        {
        }

        public Rect AllowedArea { get; set; } = Rect.Empty;
    }
}

namespace Telerik.Windows.Diagrams.Core
{
    /// <summary>Keeps points and bounds inside an area.</summary>
    public class RadDiagramPlacementService
    {
        public static RadDiagramPlacementService Instance { get; } = new RadDiagramPlacementService();

        /// <summary>Moves <paramref name="point"/> into <paramref name="area"/>; an empty area changes nothing.</summary>
        public void Coerce(Rect area, ref Point point)
        {
            if (area.IsEmpty)
            {
                return;
            }
            point = new Point(Math.Min(Math.Max(point.X, area.Left), area.Right), Math.Min(Math.Max(point.Y, area.Top), area.Bottom));
        }

        /// <summary>
        /// Shrinks <paramref name="bounds"/> to fit <paramref name="area"/>, then moves it (and
        /// <paramref name="position"/>, its top-left corner) inside; an empty area changes nothing.
        /// </summary>
        public void Coerce(Rect area, ref Rect bounds, ref Point position)
        {
            if (area.IsEmpty || bounds.IsEmpty)
            {
                return;
            }
            var width = Math.Min(bounds.Width, area.Width);
            var height = Math.Min(bounds.Height, area.Height);
            var x = Math.Min(Math.Max(position.X, area.Left), area.Right - width);
            var y = Math.Min(Math.Max(position.Y, area.Top), area.Bottom - height);
            position = new Point(x, y);
            bounds = new Rect(position, new Size(width, height));
        }
    }
}
