// Stand-in for Telerik UI for WPF's diagram core (namespace Telerik.Windows.Diagrams.Core, not served
// here): the interfaces, services, event arguments and values that the project's code uses, written
// from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IDiagramItem
    {
        int ZIndex { get; set; }

        object Content { get; set; }

        bool IsSelected { get; set; }
    }

    public interface IShape : IDiagramItem
    {
        Point Position { get; set; }

        double Width { get; set; }

        double Height { get; set; }

        bool IsMouseOver { get; }
    }

    public interface IConnection : IDiagramItem
    {
    }

    public interface ILink
    {
    }

    /// <summary>A shape that holds other items.</summary>
    public interface IContainerShape : IShape
    {
        IList Items { get; }
    }

    /// <summary>An item that can sit in a container shape.</summary>
    public interface IContainerChild
    {
        IContainerShape ParentContainer { get; set; }
    }

    public interface IContainerGenerator
    {
        RadDiagramItem ContainerFromItem(object item);

        object ItemFromContainer(object container);
    }

    /// <summary>A graph source whose nodes can be written to and read back from a <see cref="SerializationInfo"/>.</summary>
    public interface ISerializableGraphSource
    {
        void SerializeNode(object model, SerializationInfo info);

        object DeserializeNode(IShape shape, SerializationInfo info);

        void SerializeLink(ILink link, SerializationInfo info);

        ILink DeserializeLink(IConnection connection, SerializationInfo info);
    }

    /// <summary>A graph source that the diagram can add nodes to and remove them from.</summary>
    public interface IObservableGraphSource
    {
        IEnumerable Items { get; }

        void AddNode(object node);

        bool RemoveItem(object node);
    }

    public interface ISerializationService
    {
        string GetMetadataId(SerializationInfo info);

        IEnumerable<IDiagramItem> DeserializeItems(SerializationInfo info, bool shouldAddToDiagram);
    }

    public interface ISelectionService<T>
    {
    }

    public interface IToolService
    {
    }

    public interface IDataTransferService
    {
    }

    public interface IDraggingService
    {
    }

    public interface IResizingService
    {
    }

    /// <summary>Named values of one serialized diagram item; "Items" holds the infos of the nodes of a copy.</summary>
    [Serializable]
    public class SerializationInfo
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>The value stored under <paramref name="key"/>, or null.</summary>
        public object this[string key]
        {
            get { return values.TryGetValue(key, out var value) ? value : null; }
            set { values[key] = value; }
        }
    }

    public static class DiagramConstants
    {
        /// <summary>Space kept between a container shape's edge and its items.</summary>
        public static double ContainerMargin { get; set; } = 10;
    }

    public enum ResizeDirection
    {
        TopLeftBottomRight,
        TopRightBottomLeft,
        BottomLeftTopRight,
        BottomRightTopLeft
    }

    /// <summary>The result of a paste: the items made, the text found and the diagram copied from.</summary>
    public class DataTransferResult
    {
        public IEnumerable<IDiagramItem> Items { get; set; }

        public string Text { get; set; }

        public string DiagramId { get; set; }
    }

    public class ShapeCollection : Collection<IShape>
    {
        public ShapeCollection(IList<IShape> shapes) : base(shapes)
        {
        }
    }

    public class DiagramItemsChangedEventArgs : EventArgs
    {
        public DiagramItemsChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction action, IList newItems, IList oldItems)
        {
            Action = action;
            NewItems = newItems ?? new object[0];
            OldItems = oldItems ?? new object[0];
        }

        public System.Collections.Specialized.NotifyCollectionChangedAction Action { get; }

        public IList NewItems { get; }

        public IList OldItems { get; }
    }

    public class ShapeRoutedEventArgs : RoutedEventArgs
    {
        public ShapeRoutedEventArgs(IShape shape) : base(null, shape)
        {
        }
    }

    public class ResizeRoutedEventArgs : RoutedEventArgs
    {
        public ResizeRoutedEventArgs(Rect newBounds)
        {
            NewBounds = newBounds;
        }

        public Rect NewBounds { get; }
    }

    /// <summary>Finds registered services by type; the diagram registers its defaults.</summary>
    public class DiagramServiceLocator
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public T GetService<T>() where T : class
        {
            return services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }

        public void Register<T>(T service) where T : class
        {
            services[typeof(T)] = service;
        }
    }

    /// <summary>Which items of the diagram are selected.</summary>
    public class SelectionService : ISelectionService<IDiagramItem>
    {
    }

    public interface ITool
    {
        string Name { get; }
    }

    /// <summary>The diagram's tools (here only the pointer); one of them is active.</summary>
    public class ToolService : IToolService
    {
        private sealed class Tool : ITool
        {
            public Tool(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }

        public ToolService()
        {
            ToolList = new List<ITool> { new Tool("Pointer Tool") };
            activeTool = ToolList[0];
        }

        private ITool activeTool;

        public IList<ITool> ToolList { get; }

        public bool ActivateTool(string name)
        {
            var tool = ToolList.FirstOrDefault(t => t.Name == name);
            if (tool == null)
            {
                return false;
            }
            activeTool = tool;
            return true;
        }
    }

    /// <summary>Pastes diagram items copied as a <see cref="SerializationInfo"/>.</summary>
    public class DataTransferService : IDataTransferService
    {
        /// <summary>The data format under which copied diagram items travel.</summary>
        private const string DiagramDataFormat = "DiagramSerializationInfo";

        private readonly RadDiagram diagram;

        public DataTransferService(RadDiagram diagram)
        {
            this.diagram = diagram;
        }

        public virtual void HandlePaste(DataObject dataObject, Action<DataTransferResult> action)
        {
            var result = new DataTransferResult();
            if (TryGetDiagramSerializationInfo(dataObject, out var info))
            {
                var serializationService = diagram.ServiceLocator.GetService<ISerializationService>();
                result.Items = serializationService.DeserializeItems(info, true);
                result.DiagramId = serializationService.GetMetadataId(info);
            }
            action?.Invoke(result);
        }

        protected bool TryGetDiagramSerializationInfo(DataObject dataObject, out SerializationInfo info)
        {
            info = dataObject != null && dataObject.GetDataPresent(DiagramDataFormat)
                ? dataObject.GetData(DiagramDataFormat) as SerializationInfo
                : null;
            return info != null;
        }
    }

    /// <summary>Reads back diagram items through the diagram's serializable graph source.</summary>
    public class SerializationService : ISerializationService
    {
        private readonly RadDiagram diagram;

        public SerializationService(RadDiagram diagram)
        {
            this.diagram = diagram;
        }

        public string GetMetadataId(SerializationInfo info)
        {
            return info["DiagramId"] as string;
        }

        public IEnumerable<IDiagramItem> DeserializeItems(SerializationInfo info, bool shouldAddToDiagram)
        {
            var source = diagram.GraphSource as ISerializableGraphSource;
            var items = new List<IDiagramItem>();
            if (source == null)
            {
                return items;
            }
            foreach (var nodeInfo in (info["Items"] as IEnumerable<SerializationInfo>) ?? Enumerable.Empty<SerializationInfo>())
            {
                var shape = new RadDiagramShape();
                var model = source.DeserializeNode(shape, nodeInfo);
                if (model == null)
                {
                    continue;
                }
                shape.Content = model;
                if (shouldAddToDiagram)
                {
                    (diagram.GraphSource as IObservableGraphSource)?.AddNode(model);
                }
                items.Add(shape);
            }
            return items;
        }
    }

    /// <summary>
    /// Resizes the selected shapes: InitializeResize starts a resize, each Resize moves the dragged
    /// corner by CalculateNewDelta and raises the diagram's Resize event with the new bounds.
    /// </summary>
    public class ResizingService : IResizingService
    {
        private readonly RadDiagram diagram;
        private List<IDiagramItem> items = new List<IDiagramItem>();
        private Rect bounds;
        private ResizeDirection direction;
        private Point lastPoint;

        public ResizingService(RadDiagram diagram)
        {
            this.diagram = diagram;
        }

        public virtual void InitializeResize(IEnumerable<IDiagramItem> selectedItems, double adornerAngle, Rect adornerBounds, ResizeDirection resizeDirection, Point startPoint)
        {
            items = selectedItems?.ToList() ?? new List<IDiagramItem>();
            bounds = adornerBounds;
            direction = resizeDirection;
            lastPoint = startPoint;
        }

        public virtual void Resize(Point newPoint)
        {
            var delta = CalculateNewDelta(newPoint);
            lastPoint = newPoint;
            var left = direction == ResizeDirection.TopLeftBottomRight || direction == ResizeDirection.BottomLeftTopRight;
            var top = direction == ResizeDirection.TopLeftBottomRight || direction == ResizeDirection.TopRightBottomLeft;
            var width = Math.Max(0, bounds.Width + (left ? -delta.X : delta.X));
            var height = Math.Max(0, bounds.Height + (top ? -delta.Y : delta.Y));
            var x = left ? bounds.Right - width : bounds.X;
            var y = top ? bounds.Bottom - height : bounds.Y;
            bounds = new Rect(x, y, width, height);
            foreach (var shape in items.OfType<IShape>())
            {
                shape.Position = new Point(x, y);
                shape.Width = width;
                shape.Height = height;
            }
            diagram.RaiseResize(bounds);
        }

        /// <summary>How far the pointer moved since the last step.</summary>
        protected virtual Point CalculateNewDelta(Point newPoint)
        {
            return new Point(newPoint.X - lastPoint.X, newPoint.Y - lastPoint.Y);
        }
    }

    /// <summary>Collection helpers of the diagram library that the suite's view models use.</summary>
    public static class ExtensionMethods
    {
        /// <summary>Adds each item in turn.</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
