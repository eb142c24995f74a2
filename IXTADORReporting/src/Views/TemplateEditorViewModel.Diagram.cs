/*
 * Connects the template editor model to a Telerik diagram. TemplateEditorGraphSource holds the
 * diagram's nodes, passes node removals to TemplateEditorViewModel, and serializes each editor
 * node to a string under one key, rebuilding it through CopyComponent.
 * TemplateEditorContainerNodeViewModel wraps a TemplateComponentContainerViewModel. Its Position,
 * Width, Height and ZIndex read and write that container, and AddItem and RemoveItem keep the
 * container's components and the node list in step while keeping Z order contiguous. A
 * collection-changed handler creates nodes for components added on the model side.
 * ignoreInternalUpdates keeps that handler from adding a second node during AddItem or RemoveItem.
 * loaded makes RemoveItem do nothing outside the span between Load and Unload.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.BrisaLor.Properties;
using ValbeLia.IxtadorCoreReporting.Views;
using NLog;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// Diagram source whose nodes are editor nodes and containers; links are neither saved nor
    /// restored.
    /// </summary>
    public class TemplateEditorGraphSource : ObservableGraphSourceBase<NodeViewModelBase, LinkViewModelBase<NodeViewModelBase>>, ISerializableGraphSource
    {
        private const string SerializationKey = "TemplateEditorNodeViewModel";
        private readonly TemplateEditorViewModel templateEditorViewModel;
        /// <summary>
        /// True only while Unload runs, so any RemoveItem call during its clears returns early and
        /// leaves the editor model alone.
        /// </summary>
        private bool unloading;
        /// <summary>
        /// Component view models created by DeserializeNode; this source owns them and disposes
        /// them in Dispose.
        /// </summary>
        private List<TemplateComponentViewModel> templateComponentViewModelList = new List<TemplateComponentViewModel>();

        public TemplateEditorGraphSource(TemplateEditorViewModel templateEditorViewModel)
        {
            this.templateEditorViewModel = templateEditorViewModel;
        }

        /// <summary>
        /// Disposes nodes whose exact runtime type is one of the two node classes, since GetType
        /// equality does not match subclasses. It then empties the lists with unloading held true.
        /// </summary>
        public void Unload()
        {
            unloading = true;
            foreach(var node in InternalItems)
            {
                if (node.GetType() == typeof(TemplateEditorContainerNodeViewModel))
                {
                    if (node is TemplateEditorContainerNodeViewModel container)
                    {
                        container?.Dispose();
                    }
                }
                else if (node.GetType() == typeof(TemplateEditorNodeViewModel))
                {
                    if (node is TemplateEditorNodeViewModel leaf)
                    {
                        leaf?.Dispose();
                    }
                }
            }
            InternalItems.Clear();
            Clear();
            unloading = false;
        }

            /// <summary>
            /// For an editor node, removes the component from the editor model first, then the node
            /// from this source, then disposes the report component and the node. Any other node
            /// returns false and is left in place.
            /// </summary>
            public override bool RemoveItem(NodeViewModelBase node)
        {
            if (unloading)
            {
                return true;
            }
            var result = false;
            if (node is TemplateEditorNodeViewModel editorNode)
            {
                templateEditorViewModel.RemoveComponent(editorNode);
                result = base.RemoveItem(node);
                editorNode.ReportComponent?.Dispose();
                editorNode.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Only editor nodes write a value; any other model leaves info unchanged.
        /// </summary>
        public void SerializeNode(object model, SerializationInfo info)
        {
            if (model is TemplateEditorNodeViewModel editorNode)
            {
                info[SerializationKey] = editorNode.Serialize();
            }
        }

        /// <summary>
        /// A missing key yields null and no node. Otherwise the stored string goes through
        /// CopyComponent, so each deserialization creates a new component view model, which is
        /// tracked for disposal.
        /// </summary>
        public object DeserializeNode(IShape shape, SerializationInfo info)
        {
            if (info[SerializationKey] == null)
            {
                return null;
            }
            var templateComponentViewModel = templateEditorViewModel.CopyComponent(info[SerializationKey].ToString());
            templateComponentViewModelList.Add(templateComponentViewModel);
            return new TemplateEditorNodeViewModel(templateComponentViewModel);
        }

        /// <summary>
        /// Links carry no data: nothing is written, and DeserializeLink always returns null.
        /// </summary>
        public void SerializeLink(ILink link, SerializationInfo info)
        {
        }

        public ILink DeserializeLink(IConnection connection, SerializationInfo info)
        {
            return null;
        }

        /// <summary>
        /// Disposes nodes the same way Unload does, then the deserialized component view models,
        /// then calls the base and Clear.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var node in InternalItems)
            {
                if (node.GetType() == typeof(TemplateEditorContainerNodeViewModel))
                {
                    if (node is TemplateEditorContainerNodeViewModel container)
                    {
                        container?.Dispose();
                    }
                }
                else if (node.GetType() == typeof(TemplateEditorNodeViewModel))
                {
                    if (node is TemplateEditorNodeViewModel leaf)
                    {
                        leaf?.Dispose();
                    }
                }
            }
            if (templateComponentViewModelList != null && templateComponentViewModelList.Count > 0)
            {
                foreach (var templateComponentViewModel in templateComponentViewModelList)
                {
                    templateComponentViewModel?.Dispose();
                }
                templateComponentViewModelList.Clear();
            }
            base.Dispose(disposing);
            Clear();
        }
    }

    /// <summary>
    /// Diagram container node for one template container, such as a header area.
    /// </summary>
    public class TemplateEditorContainerNodeViewModel : ContainerNodeViewModelBase<TemplateEditorNodeViewModel>
    {
        public event Action<TemplateEditorNodeViewModel> TemplateNodeAdded;
        public event Action<TemplateEditorNodeViewModel> TemplateNodeRemoved;
        private readonly TemplateComponentContainerViewModel templateContainer;
        private readonly ITemplateConfiguration configuration;
        /// <summary>
        /// Set while AddItem or RemoveItem change the container's components, so
        /// OnContainerTemplateComponentsChanged does not create a second node for the same
        /// component.
        /// </summary>
        private bool ignoreInternalUpdates;
        /// <summary>
        /// Set by Load and cleared by Unload and UnloadAll; RemoveItem does nothing while it is
        /// false.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// The original position is kept so that, for a header,
        /// OnContainerTemplateComponentsChanged can pull the container back to it.
        /// </summary>
        public TemplateEditorContainerNodeViewModel(TemplateComponentContainerViewModel templateContainer, ITemplateConfiguration configuration, bool isHeader, double xPosition, double yPosition)
        {
            this.configuration = configuration;
            this.templateContainer = templateContainer;
            this.templateContainer.TemplateComponents.CollectionChanged += OnContainerTemplateComponentsChanged;
            IsHeader = isHeader;
            OriginalXPosition = xPosition;
            OriginalYPosition = yPosition;
            FromRadDiagramResizingService = false;
            templateContainer.FromRadDiagramResizingService = false;
        }

        public double OriginalXPosition { get; set; }
        public double OriginalYPosition { get; set; }
        public bool FromRadDiagramResizingService { get; set; }

        /// <summary>
        /// The setter compares X and Y separately and raises no change notification when both
        /// already match.
        /// </summary>
        public Point Position
        {
            get
            {
                return templateContainer.Position;
            }
            set
            {
                double x = value.X, y = value.Y;
                if (Equals(templateContainer.Position.X, x) && Equals(templateContainer.Position.Y, y)) return;
                templateContainer.Position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        public double Width
        {
            get
            {
                return templateContainer.Width;
            }
            set
            {
                if (Equals(templateContainer.Width, value)) return;
                templateContainer.Width = value;
                OnPropertyChanged(nameof(Width));
            }
        }

        public double Height
        {
            get
            {
                return templateContainer.Height;
            }
            // The resizing-service flag is passed to the container before the new height is set;
            // when the change does not come from the resizing service, ResetHeightProperty runs
            // after the assignment.
            set
            {
                if (Equals(templateContainer.Height, value)) return;
                templateContainer.SetFromRadDiagramResizingServiceValue(FromRadDiagramResizingService);
                templateContainer.Height = value;
                if (!FromRadDiagramResizingService)
                {
                    templateContainer.ResetHeightProperty();
                }
                
                OnPropertyChanged(nameof(Height));
            }
        }

        public double ZIndex
        {
            get
            {
                return templateContainer.ZIndex;
            }
            set
            {
                if (Equals(templateContainer.ZIndex, value)) return;
                templateContainer.ZIndex = value;
                OnPropertyChanged(nameof(ZIndex));
            }
        }

        public bool CanResizeVerticallyUp { get; set; }

        public bool CanResizeVerticallyDown { get; set; }

        public bool IsHeader { get; set; }

        /// <summary>
        /// Keeps the flag equal on this node and on the wrapped container.
        /// </summary>
        public void SetFromRadDiagramResizingServiceValue(bool value)
        {
            FromRadDiagramResizingService = value;
            templateContainer.FromRadDiagramResizingService = value;
        }

        public bool IsItemInThisContainer(TemplateEditorNodeViewModel item)
        {
            return InternalItems.Contains(item);
        }


        /// <summary>
        /// Adds the component to the model container under ignoreInternalUpdates, then moves the
        /// node's Z one step at a time to one above the highest existing Z. Example: existing Z
        /// values 1, 2 and 4 give maxZ 4; a node at Z 0 climbs to 5, and a node at Z 9 drops to 5.
        /// With no existing items it lands on 1. Items that are not editor nodes are ignored, but
        /// the method still returns true.
        /// </summary>
        public override bool AddItem(object item)
        {
            if (item is TemplateEditorNodeViewModel node)
            {
                ignoreInternalUpdates = true;
                templateContainer.AddComponent(node.TemplateComponentViewModel);
                var maxZ = InternalItems.Any() ? InternalItems.Max(shape => shape.ZIndex) : 0;
                if (node.ZIndex < (maxZ + 1))
                {
                    while (node.ZIndex < (maxZ + 1))
                    {
                        node.ZIndex = node.ZIndex + 1;
                    }
                }
                if (node.ZIndex > (maxZ + 1))
                {
                    while (node.ZIndex > (maxZ + 1))
                    {
                        node.ZIndex = node.ZIndex - 1;
                    }
                }
                InternalItems.Add(node);
                TemplateNodeAdded?.Invoke(node);
                ignoreInternalUpdates = false;
            }
            return true;
        }

        /// <summary>
        /// Before Load this returns true and changes nothing.
        /// </summary>
        public override bool RemoveItem(object item)
        {
            if (!loaded)
            {
                return true;
            }        

            if (item is TemplateEditorNodeViewModel node)
            {
                ignoreInternalUpdates = true;
                // Runs while the node is still in the list; its own Z is not greater than itself,
                // so only nodes above it move down. Example: Z 1, 2, 3 with 2 removed leaves 1 and
                // 2.
                ReorderComponents(node.ZIndex);
                templateContainer.RemoveComponent(node.TemplateComponentViewModel);               
                InternalItems.Remove(node);
                // TemplateNodeRemoved is skipped for a node already being deleted, but the node is
                // disposed either way.
                if (!node.IsDeleting)
                {
                    TemplateNodeRemoved?.Invoke(node);
                }
                node.Dispose();
                ignoreInternalUpdates = false;
            }
            return true;
        }

        /// <summary>
        /// Only changes the model; the diagram node appears through
        /// OnContainerTemplateComponentsChanged.
        /// </summary>
        public void AddComponent(IReportComponentType componentType, Point position)
        {
            templateContainer.AddComponent(componentType, configuration, position);
        }

        /// <summary>
        /// Reacts only to Add actions that did not come from AddItem or RemoveItem. Each new
        /// component is moved above the existing nodes before its node is created.
        /// </summary>
        private void OnContainerTemplateComponentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!ignoreInternalUpdates && e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var newItem in e.NewItems)
                {
                    var newTemplateItem = newItem as TemplateComponentViewModel;
                    newTemplateItem = MoveComponentToTop(newTemplateItem);
                    var templateEditorNodeViewModel = new TemplateEditorNodeViewModel(newTemplateItem);
                    // In a header, the container is first moved back to its original position if
                    // it sits above or left of it. A new node above or left of the container is
                    // then moved to the container's top-left corner.
                    if (IsHeader)
                    {
                        if (templateContainer.Position.X < OriginalXPosition || templateContainer.Position.Y < OriginalYPosition)
                        {
                            templateContainer.Position = new Point(OriginalXPosition, OriginalYPosition);
                        }
                        if (templateEditorNodeViewModel.Position.X < templateContainer.Position.X || templateEditorNodeViewModel.Position.Y < templateContainer.Position.Y)
                        {
                            templateEditorNodeViewModel.Position = new Point(templateContainer.Position.X, templateContainer.Position.Y);
                        }
                    }
                    InternalItems.Add(templateEditorNodeViewModel);
                }
            }
        }

        /// <summary>
        /// With no nodes or a null component, it returns the component unchanged. Otherwise Z
        /// climbs by 1 until it reaches maxZ + 1, for example 2 to 6 when maxZ is 5; a Z already
        /// higher is not lowered.
        /// </summary>
        private TemplateComponentViewModel MoveComponentToTop(TemplateComponentViewModel templateComponentViewModel)
        {
            if (!InternalItems.Any() || templateComponentViewModel == null)
            {
                return templateComponentViewModel;
            }
            var maxZ = InternalItems.Max(shape => shape.ZIndex);
            while (templateComponentViewModel.ZIndex < (maxZ + 1))
            {
                templateComponentViewModel.ZIndex = templateComponentViewModel.ZIndex + 1;
            }
            return templateComponentViewModel;
        }

        private void ReorderComponents(double deletedComponentIndex)
        {
            foreach (var removedTemplateEditorNodeViewModel in InternalItems)
            {
                if (removedTemplateEditorNodeViewModel.ZIndex > deletedComponentIndex)
                {
                    removedTemplateEditorNodeViewModel.ZIndex--;
                }
            }
        }

        /// <summary>
        /// Creates nodes for the components already in the container without raising
        /// TemplateNodeAdded; RemoveItem works only after this.
        /// </summary>
        public void Load()
        {
            foreach (var newItem in templateContainer.TemplateComponents)
            {
                InternalItems.Add(new TemplateEditorNodeViewModel(newItem));
            }
            
            loaded = true;
        }

        /// <summary>
        /// Unlike Unload, this also detaches the collection handler and disposes the base, so the
        /// node is not meant to be loaded again. The list is copied first so items can be removed
        /// while iterating.
        /// </summary>
        public void UnloadAll()
        {
            loaded = false;
            templateContainer.TemplateComponents.CollectionChanged -= OnContainerTemplateComponentsChanged;
            foreach (var remove in InternalItems.ToList())
            {
                InternalItems.Remove(remove);
                remove.Dispose();
            }
            base.Dispose(true);
        }

        /// <summary>
        /// Keeps the collection handler attached, so Load can be called again later.
        /// </summary>
        public void Unload()
        {
            loaded = false;
            foreach (var remove in InternalItems.ToList())
            {
                InternalItems.Remove(remove);
                remove.Dispose();
            }
        }

        /// <summary>
        /// Checks only the child nodes; ResetIsChanged below also resets the wrapped container.
        /// </summary>
        public bool IsChanged()
        {
            return InternalItems.Any(t => t.IsChanged());
        }

        public void ResetIsChanged()
        {
            foreach (var item in InternalItems)
            {
                item.ResetIsChanged();
            }
            templateContainer.ResetIsChanged();
        }

        /// <summary>
        /// Detaches the handler before disposing the nodes, so the container no longer sends
        /// changes to this node.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            templateContainer.TemplateComponents.CollectionChanged -= OnContainerTemplateComponentsChanged;
            InternalItems.ForEach(item => item.Dispose());
            base.Dispose(disposing);
            InternalItems.Clear();
        }
    }
}
