// Stand-in for Telerik UI for WPF's diagram view-model bases (namespace
// Telerik.Windows.Controls.Diagrams.Extensions.ViewModels, not served here): the members that the
// project's graph source and node view models use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls.Diagrams.Extensions.ViewModels
{
    /// <summary>A node of a graph source: where it stands, how large it is and what it shows.</summary>
    public class NodeViewModelBase : INotifyPropertyChanged
    {
        private Point position;
        private double width;
        private double height;
        private object content;

        public event PropertyChangedEventHandler PropertyChanged;

        public Point Position
        {
            get { return position; }
            set { position = value; OnPropertyChanged(nameof(Position)); }
        }

        public double Width
        {
            get { return width; }
            set { width = value; OnPropertyChanged(nameof(Width)); }
        }

        public double Height
        {
            get { return height; }
            set { height = value; OnPropertyChanged(nameof(Height)); }
        }

        public object Content
        {
            get { return content; }
            set { content = value; OnPropertyChanged(nameof(Content)); }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A node that holds other nodes.</summary>
    internal interface IContainerNode
    {
        IList Items { get; }
    }

    /// <summary>A node that holds nodes of type <typeparamref name="TItem"/> in InternalItems.</summary>
    public class ContainerNodeViewModelBase<TItem> : NodeViewModelBase, IContainerNode, IDisposable
    {
        public ContainerNodeViewModelBase()
        {
            InternalItems = new List<TItem>();
        }

        protected List<TItem> InternalItems { get; }

        IList IContainerNode.Items => InternalItems;

        public virtual bool AddItem(object item)
        {
            if (!(item is TItem node))
            {
                return false;
            }
            InternalItems.Add(node);
            return true;
        }

        public virtual bool RemoveItem(object item)
        {
            return item is TItem node && InternalItems.Remove(node);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>A link between two nodes.</summary>
    public class LinkViewModelBase<TNode> : ILink where TNode : NodeViewModelBase
    {
    }

    /// <summary>
    /// The nodes (and, by type, the links) that a diagram shows; the diagram follows InternalItems, adds nodes with AddNode
    /// and removes them with RemoveItem.
    /// </summary>
    public class ObservableGraphSourceBase<TNode, TLink> : IObservableGraphSource, IDisposable where TLink : ILink
    {
        public ObservableGraphSourceBase()
        {
            InternalItems = new ObservableCollection<TNode>();
        }


        public IEnumerable<TNode> Items => InternalItems;

        IEnumerable IObservableGraphSource.Items => InternalItems;

        public ObservableCollection<TNode> InternalItems { get; }

        public void AddNode(TNode node)
        {
            InternalItems.Add(node);
        }

        void IObservableGraphSource.AddNode(object node)
        {
            AddNode((TNode)node);
        }

        public virtual bool RemoveItem(TNode node)
        {
            return InternalItems.Remove(node);
        }

        bool IObservableGraphSource.RemoveItem(object node)
        {
            return node is TNode typed && RemoveItem(typed);
        }

        /// <summary>Removes every node.</summary>
        public void Clear()
        {
            InternalItems.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
