// Stand-in for Telerik UI for WPF's drag and drop (namespaces Telerik.Windows.DragDrop and
// Telerik.Windows.DragDrop.Behaviors, not served here), with the members the project's code and XAML
// use. It runs on WPF's own drag and drop: a press on an element whose AllowDrag is true, inside an
// element with a DragInitialize handler, and a move past the system's drag distance raise
// DragInitialize (its OriginalSource is that element); when a handler gives Data, WPF's DoDragDrop
// carries it, and DragOver, Drop and GiveFeedback reach the handlers wrapped in the types below.
// DragDropCompleted follows the end of the drag. The drag visual is kept but not shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.DragDrop
{
    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);

    public delegate void DragDropCompletedEventHandler(object sender, DragDropCompletedEventArgs e);

    /// <summary>Asks the handler what to drag: Data, the drag visual and the allowed effects.</summary>
    public class DragInitializeEventArgs : RoutedEventArgs
    {
        public DragInitializeEventArgs(RoutedEvent routedEvent, object source, Point relativeStartPoint)
            : base(routedEvent, source)
        {
            RelativeStartPoint = relativeStartPoint;
        }

        public object Data { get; set; }

        public object DragVisual { get; set; }

        public Point DragVisualOffset { get; set; }

        public DragDropEffects AllowedEffects { get; set; }

        /// <summary>Where the press began, relative to the element being dragged from.</summary>
        public Point RelativeStartPoint { get; }
    }

    /// <summary>A drag over or a drop on an element.</summary>
    public class DragEventArgs : RoutedEventArgs
    {
        private readonly System.Windows.DragEventArgs inner;

        public DragEventArgs(System.Windows.DragEventArgs inner) : base(inner.RoutedEvent, inner.OriginalSource)
        {
            this.inner = inner;
        }

        /// <summary>The dragged data (an <see cref="IDataObject"/>).</summary>
        public object Data => inner.Data;

        public Point GetPosition(IInputElement relativeTo)
        {
            return inner.GetPosition(relativeTo);
        }
    }

    public class GiveFeedbackEventArgs : RoutedEventArgs
    {
        private readonly System.Windows.GiveFeedbackEventArgs inner;

        public GiveFeedbackEventArgs(System.Windows.GiveFeedbackEventArgs inner) : base(inner.RoutedEvent, inner.OriginalSource)
        {
            this.inner = inner;
        }

        /// <summary>Shows <paramref name="cursor"/> instead of the system's drag cursors.</summary>
        public void SetCursor(Cursor cursor)
        {
            inner.UseDefaultCursors = false;
            Mouse.SetCursor(cursor);
        }
    }

    public class DragDropCompletedEventArgs : RoutedEventArgs
    {
        public DragDropCompletedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    /// <summary>The picture that follows the pointer while dragging.</summary>
    public class DragVisual : ContentControl
    {
        public bool IsDraggingMultipleItems { get; set; }
    }

    public static class DragDropManager
    {
        /// <summary>Whether a drag may start from the element (XAML: <c>DragDropManager.AllowDrag</c>).</summary>
        public static readonly DependencyProperty AllowDragProperty =
            DependencyProperty.RegisterAttached("AllowDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));

        /// <summary>Whether the element takes drops (XAML: <c>DragDropManager.AllowDrop</c>); sets UIElement.AllowDrop.</summary>
        public static readonly DependencyProperty AllowDropProperty =
            DependencyProperty.RegisterAttached("AllowDrop", typeof(bool), typeof(DragDropManager),
                new PropertyMetadata(false, (d, e) => (d as UIElement)?.SetValue(UIElement.AllowDropProperty, e.NewValue)));

        private static readonly RoutedEvent DragInitializeEvent = EventManager.RegisterRoutedEvent(
            "DragInitialize", RoutingStrategy.Bubble, typeof(DragInitializeEventHandler), typeof(DragDropManager));

        private static readonly RoutedEvent DragDropCompletedEvent = EventManager.RegisterRoutedEvent(
            "DragDropCompleted", RoutingStrategy.Bubble, typeof(DragDropCompletedEventHandler), typeof(DragDropManager));

        private static readonly Dictionary<Tuple<UIElement, Delegate>, Delegate> Wrappers = new Dictionary<Tuple<UIElement, Delegate>, Delegate>();
        private static readonly HashSet<UIElement> DragSources = new HashSet<UIElement>();
        private static UIElement pressedElement;
        private static DependencyObject dragSource;
        private static Point pressPoint;

        public static bool GetAllowDrag(DependencyObject element)
        {
            return (bool)element.GetValue(AllowDragProperty);
        }

        public static void SetAllowDrag(DependencyObject element, bool value)
        {
            element.SetValue(AllowDragProperty, value);
        }

        public static bool GetAllowDrop(DependencyObject element)
        {
            return (bool)element.GetValue(AllowDropProperty);
        }

        public static void SetAllowDrop(DependencyObject element, bool value)
        {
            element.SetValue(AllowDropProperty, value);
        }

        public static void AddDragInitializeHandler(UIElement element, DragInitializeEventHandler handler, bool handledEventsToo = false)
        {
            element.AddHandler(DragInitializeEvent, handler, handledEventsToo);
            if (DragSources.Add(element))
            {
                element.PreviewMouseLeftButtonDown += OnSourcePressed;
                element.PreviewMouseMove += OnSourceMouseMove;
            }
        }

        public static void AddDragDropCompletedHandler(UIElement element, DragDropCompletedEventHandler handler, bool handledEventsToo = false)
        {
            element.AddHandler(DragDropCompletedEvent, handler, handledEventsToo);
        }

        public static void AddGiveFeedbackHandler(UIElement element, GiveFeedbackEventHandler handler, bool handledEventsToo = false)
        {
            System.Windows.GiveFeedbackEventHandler wrapper = (sender, e) => Forward(e, new GiveFeedbackEventArgs(e), a => handler(sender, a));
            Wrappers[Tuple.Create(element, (Delegate)handler)] = wrapper;
            element.AddHandler(System.Windows.DragDrop.GiveFeedbackEvent, wrapper, handledEventsToo);
        }

        public static void AddDragOverHandler(UIElement element, DragEventHandler handler, bool handledEventsToo = false)
        {
            AddDragHandler(element, System.Windows.DragDrop.DragOverEvent, handler, handledEventsToo);
        }

        public static void AddDropHandler(UIElement element, DragEventHandler handler, bool handledEventsToo = false)
        {
            AddDragHandler(element, System.Windows.DragDrop.DropEvent, handler, handledEventsToo);
        }

        public static void RemoveDropHandler(UIElement element, DragEventHandler handler)
        {
            var key = Tuple.Create(element, (Delegate)handler);
            if (Wrappers.TryGetValue(key, out var wrapper))
            {
                element.RemoveHandler(System.Windows.DragDrop.DropEvent, wrapper);
                Wrappers.Remove(key);
            }
        }

        private static void AddDragHandler(UIElement element, RoutedEvent routedEvent, DragEventHandler handler, bool handledEventsToo)
        {
            element.AllowDrop = true;
            System.Windows.DragEventHandler wrapper = (sender, e) => Forward(e, new DragEventArgs(e), a => handler(sender, a));
            Wrappers[Tuple.Create(element, (Delegate)handler)] = wrapper;
            element.AddHandler(routedEvent, wrapper, handledEventsToo);
        }

        private static void Forward<T>(RoutedEventArgs inner, T args, Action<T> invoke) where T : RoutedEventArgs
        {
            args.Handled = inner.Handled;
            invoke(args);
            inner.Handled = args.Handled;
        }

        /// <summary>
        /// Remembers the press when it is on an element that allows dragging: the pressed element or
        /// its nearest ancestor, up to the element with the handler, whose AllowDrag is true.
        /// </summary>
        private static void OnSourcePressed(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            var source = e.OriginalSource as DependencyObject;
            while (source != null && !GetAllowDrag(source) && !ReferenceEquals(source, element))
            {
                source = source is Visual || source is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(source)
                    : LogicalTreeHelper.GetParent(source);
            }
            if (source == null || !GetAllowDrag(source))
            {
                pressedElement = null;
                return;
            }
            pressedElement = element;
            dragSource = source;
            pressPoint = e.GetPosition(element);
        }

        private static void OnSourceMouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            if (!ReferenceEquals(element, pressedElement) || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var offset = e.GetPosition(element) - pressPoint;
            if (Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            pressedElement = null;
            var initialize = new DragInitializeEventArgs(DragInitializeEvent, dragSource, pressPoint);
            element.RaiseEvent(initialize);
            if (initialize.Data == null)
            {
                return;
            }
            System.Windows.DragDrop.DoDragDrop(element, initialize.Data, initialize.AllowedEffects);
            element.RaiseEvent(new DragDropCompletedEventArgs(DragDropCompletedEvent, element));
        }
    }

    /// <summary>The data of a drag, under named formats.</summary>
    public interface IDragPayload : IDataObject
    {
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    public static class DragDropPayloadManager
    {
        /// <summary>An empty payload; the converter (which may be null) is not used here.</summary>
        public static IDragPayload GeneratePayload(object dataConverter)
        {
            return new DragPayload();
        }

        /// <summary>The data stored under <paramref name="format"/> in a payload, or null.</summary>
        public static object GetDataFromObject(object draggedData, string format)
        {
            var dataObject = draggedData as IDataObject;
            return dataObject != null && dataObject.GetDataPresent(format) ? dataObject.GetData(format) : null;
        }

        /// <summary>A payload kept in a WPF <see cref="DataObject"/>.</summary>
        private sealed class DragPayload : IDragPayload
        {
            private readonly DataObject data = new DataObject();

            public object GetData(string format) => data.GetData(format);

            public object GetData(Type format) => data.GetData(format);

            public object GetData(string format, bool autoConvert) => data.GetData(format, autoConvert);

            public bool GetDataPresent(string format) => data.GetDataPresent(format);

            public bool GetDataPresent(Type format) => data.GetDataPresent(format);

            public bool GetDataPresent(string format, bool autoConvert) => data.GetDataPresent(format, autoConvert);

            public string[] GetFormats() => data.GetFormats();

            public string[] GetFormats(bool autoConvert) => data.GetFormats(autoConvert);

            public void SetData(object value) => data.SetData(value);

            public void SetData(string format, object value) => data.SetData(format, value);

            public void SetData(Type format, object value) => data.SetData(format, value);

            public void SetData(string format, object value, bool autoConvert) => data.SetData(format, value, autoConvert);
        }
    }

    /// <summary>What a list box drag is about: the items, where they would go, and whence they came.</summary>
    public class DragDropState
    {
        public IEnumerable DraggedItems { get; set; }

        public int InsertIndex { get; set; }

        public bool IsSameControl { get; set; }
    }

    /// <summary>Rules for dragging items within and between list boxes; derived classes override them.</summary>
    public class ListBoxDragDropBehavior
    {
        public virtual bool CanStartDrag(DragDropState state)
        {
            return true;
        }

        public virtual bool CanDrop(DragDropState state)
        {
            return true;
        }

        public virtual void Drop(DragDropState state)
        {
        }
    }
}
