/*
 * Code-behind for a report template editor built on a Telerik RadDiagram. It pushes shapes back
 * inside a margin area taken from the view model, split into a top header half and a bottom footer
 * half, and sends palette drops to the editor or to a container node. Changes to the view model's
 * margin properties rebuild the rects through UpdateRects, set the dragging service's allowed area
 * and then re-fit every shape. Selection picks the resizing area, and item changes attach drop
 * handlers and property listeners to container nodes, whose own property changes are then clamped
 * under the ignoreUpdates guard. Subscriptions are dropped on unload and restored on load, with
 * each handler attached once.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValbeLia.BrisaLor.Services;
using ValbeLia.IxtadorCore.Util;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.DragDrop;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;

namespace ValbeLia.BrisaLor.Views
{
  /// <summary>
  /// Interaction logic for TemplateEditorView.xaml
  /// </summary>
  public partial class TemplateEditorView : UserControl
  {
    /// <summary>
    /// These services are built around this diagram and registered with its service locator in the
    /// constructor. The view then sets their AllowedArea as the margins and the selection change.
    /// </summary>
    private readonly RadDiagramDataTransferService dataTransferService;
    private readonly RadDiagramDraggingService     draggingService;
    private readonly RadDiagramResizingService     resizingService;
    /// <summary>
    /// Holds the current DataContext cast to TemplateEditorViewModel, or null when the context is
    /// of another type. OnDataContextChanged moves the PropertyChanged subscription along with it.
    /// </summary>
    private          TemplateEditorViewModel       editorViewModel;
    /// <summary>
    /// Set while OnTemplateEditorContainerNodeViewModelPropertyChanged writes back to a container
    /// view model. The change events its own writes raise then return at once instead of recursing.
    /// </summary>
    private          bool                          ignoreUpdates;
    /// <summary>
    /// Holds the whole margin area, with headerRect and footerRect as its top and bottom halves.
    /// Until UpdateRects runs with a view model they are the default zero-size rect at the origin,
    /// which is not Rect.Empty, so the Rect.Empty checks below do not skip them.
    /// </summary>
    private          Rect                          dragRect;
    private          Rect                          headerRect;
    private          Rect                          footerRect;
    private          SelectionService              selectionService;
    private          ToolService                   toolService;

    /// <summary>
    /// Maps each tracked container view model to the shape it was generated into. Removal can then
    /// still find the shape whose drop handler must be detached when the generator no longer
    /// returns it.
    /// </summary>
    Dictionary<TemplateEditorContainerNodeViewModel, RadDiagramContainerShape> monitoredItemMapping =
      new Dictionary<TemplateEditorContainerNodeViewModel, RadDiagramContainerShape>();

    /// <summary>
    /// Container shapes that already carry the OnContainerDrop handler. The list is checked before
    /// adding, so each shape gets the handler once.
    /// </summary>
    List<RadDiagramContainerShape>                          monitoredItems                        = new List<RadDiagramContainerShape>();
    /// <summary>
    /// Every container view model whose PropertyChanged this view subscribed to, kept so that
    /// unload and load can detach and reattach the handler.
    /// </summary>
    List<TemplateEditorContainerNodeViewModel>              templateEditorContainerNodeViewModelList;

    public TemplateEditorView()
    {
      Loaded += OnLoaded;
      DataContextChanged += OnDataContextChanged;
      InitializeComponent();

      selectionService = TemplateEditorDiagram.ServiceLocator.GetService<ISelectionService<IDiagramItem>>() as SelectionService;
      toolService      = TemplateEditorDiagram.ServiceLocator.GetService<IToolService>() as ToolService;
      // Drops on the diagram surface go to OnDiagramDrop. Container shapes get their own drop
      // handler later, in TemplateEditorDiagramOnItemsChanged.
      DragDropManager.AddDropHandler(TemplateEditorDiagram, OnDiagramDrop);
      TemplateEditorDiagram.ItemsChanged += TemplateEditorDiagramOnItemsChanged;
      TemplateEditorDiagram.SelectionChanged += TemplateEditorDiagramOnSelectionChanged;
      TemplateEditorDiagram.MouseRightButtonUp += TemplateEditorDiagramOnMouseRightButtonUp;
      TemplateEditorDiagram.MouseLeftButtonUp += TemplateEditorDiagram_OnMouseLeftButtonUp;
      TemplateEditorDiagram.ShapeClicked += TemplateEditorDiagram_OnShapeClicked;
      TemplateEditorDiagram.Resize += TemplateEditorDiagram_OnSizeEvent;

      draggingService   = new RadDiagramDraggingService(TemplateEditorDiagram);
      resizingService   = new RadDiagramResizingService(TemplateEditorDiagram);
      dataTransferService = new RadDiagramDataTransferService(TemplateEditorDiagram);

      // ContainerMargin is set through the DiagramConstants class rather than on this diagram, so
      // the zero margin applies to other diagrams in the process as well.
      DiagramConstants.ContainerMargin = 0;

      TemplateEditorDiagram.ServiceLocator.Register<IDataTransferService>(dataTransferService);
      TemplateEditorDiagram.ServiceLocator.Register<IDraggingService>(draggingService);
      TemplateEditorDiagram.ServiceLocator.Register<IResizingService>(resizingService);
      templateEditorContainerNodeViewModelList = new List<TemplateEditorContainerNodeViewModel>();
    }

    private void TemplateEditorView_OnUnloaded(object sender, RoutedEventArgs e)
    {
      // Undoes every subscription made in the constructor and in the change handlers, so the
      // diagram and view models do not keep this view alive. Loaded is attached again at the end so
      // the subscriptions are restored when the view is loaded again.
      Loaded -= OnLoaded;
      if (editorViewModel != null)
        editorViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
      DataContextChanged -= OnDataContextChanged;
      TemplateEditorDiagram.ItemsChanged -= TemplateEditorDiagramOnItemsChanged;
      TemplateEditorDiagram.SelectionChanged -= TemplateEditorDiagramOnSelectionChanged;
      TemplateEditorDiagram.MouseRightButtonUp -= TemplateEditorDiagramOnMouseRightButtonUp;
      TemplateEditorDiagram.MouseLeftButtonUp -= TemplateEditorDiagram_OnMouseLeftButtonUp;
      TemplateEditorDiagram.ShapeClicked -= TemplateEditorDiagram_OnShapeClicked;
      TemplateEditorDiagram.Resize -= TemplateEditorDiagram_OnSizeEvent;

      foreach (var item in templateEditorContainerNodeViewModelList)
      {
        item.PropertyChanged -= OnTemplateEditorContainerNodeViewModelPropertyChanged;
      }

      Loaded += OnLoaded;
    }

    /// <summary>
    /// The event args are never read, because the new context is taken from DataContext. This lets
    /// OnLoaded call the handler with default args.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      // Detaching from the old view model first means the old model no longer reaches this view,
      // and a repeated call does not subscribe twice.
      if (editorViewModel != null)
        editorViewModel.PropertyChanged -= ViewModelOnPropertyChanged;

      editorViewModel = DataContext as TemplateEditorViewModel;
      // The data transfer service gets the same view model, including null.
      dataTransferService.TemplateEditorViewModel = editorViewModel;

      if (editorViewModel != null)
        editorViewModel.PropertyChanged += ViewModelOnPropertyChanged;

      // This runs even when the new context is null. In that case UpdateRects keeps the previous
      // rects and only the shape re-fit happens.
      UpdateDragService();
    }

    /// <summary>
    /// Runs when the diagram reports a resize, and only acts when the selected item is a
    /// TemplateEditorNodeViewModel. Its report component is told the new size first, and the node
    /// is then pulled back inside the drag area.
    /// </summary>
    private void TemplateEditorDiagram_OnSizeEvent(object sender, ResizeRoutedEventArgs e)
    {
      if (editorViewModel == null)
        return;

      Mouse.SetCursor(Cursors.Wait);

      if (TemplateEditorDiagram.SelectedItem is TemplateEditorNodeViewModel tempNodeViewModel)
      {
        tempNodeViewModel.TemplateComponentViewModel?.ReportComponent?.OnResizeEnded(e.NewBounds.Size);
        FitWithinMargins(tempNodeViewModel);
      }

      Mouse.SetCursor(Cursors.None);
    }

    private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
      // Only the four margin indicator properties move the drag, header and footer areas. Any
      // other property change is ignored.
      if (propertyChangedEventArgs.PropertyName == TemplateEditorViewModel.MarginIndicatorHeightPropertyName ||
          propertyChangedEventArgs.PropertyName == TemplateEditorViewModel.MarginIndicatorWidthPropertyName ||
          propertyChangedEventArgs.PropertyName == TemplateEditorViewModel.MarginIndicatorHorizontalOffsetPropertyName ||
          propertyChangedEventArgs.PropertyName == TemplateEditorViewModel.MarginIndicatorVerticalOffsetPropertyName)
        UpdateDragService();
    }

    private void UpdateDragService()
    {
      // The rects must be rebuilt and the allowed area set before the loop, because
      // FitWithinMargins(IShape) reads draggingService.AllowedArea.
      UpdateRects();

      draggingService.AllowedArea = dragRect;

      foreach (var shape in TemplateEditorDiagram.Shapes)
      {
        FitWithinMargins(shape);
      }
    }

    private void UpdateRects()
    {
      if (editorViewModel != null)
      {
        // Example: offset (40, 30), width 500 and height 700 give a drag rect of (40, 30, 500,
        // 700), a header of (40, 30, 500, 350) and a footer of (40, 380, 500, 350).
        dragRect = new Rect(editorViewModel.MarginIndicatorHorizontalOffset, editorViewModel.MarginIndicatorVerticalOffset,
                            editorViewModel.MarginIndicatorWidth,            editorViewModel.MarginIndicatorHeight);

        headerRect = new Rect(editorViewModel.MarginIndicatorHorizontalOffset,      editorViewModel.MarginIndicatorVerticalOffset,
                              editorViewModel.MarginIndicatorWidth,                 editorViewModel.MarginIndicatorHeight / 2);

        footerRect = new Rect(editorViewModel.MarginIndicatorHorizontalOffset,           editorViewModel.MarginIndicatorVerticalOffset + (editorViewModel.MarginIndicatorHeight / 2),
                              editorViewModel.MarginIndicatorWidth,                      editorViewModel.MarginIndicatorHeight / 2);
      }
    }

    /// <summary>
    /// Moves a shape that sticks out above or to the left of the allowed drag area back in by the
    /// overshoot. The placement service then coerces position and bounds by reference, and
    /// overshoot at the bottom or right is left to Coerce. Example: with the area top at 30 and the
    /// shape at Y = 10, newOffsetY = 10 + 20 = 30.
    /// </summary>
    private void FitWithinMargins(IShape shape)
    {
      var position = new Point(shape.Position.X, shape.Position.Y);
      var contents = new Rect(position, new Size(shape.Width, shape.Height));

      var newOffsetX = shape.Position.X;
      var newOffsetY = shape.Position.Y;

      // An Empty area skips the manual shift, but Coerce below still runs with it.
      if (draggingService.AllowedArea != Rect.Empty)
      {
        if (!draggingService.AllowedArea.Contains(contents))
        {
          if (contents.Top < draggingService.AllowedArea.Top)
          {
            newOffsetY = newOffsetY + Math.Abs(draggingService.AllowedArea.Top - contents.Top);
          }

          if (contents.Left < draggingService.AllowedArea.Left)
          {
            newOffsetX = newOffsetX + (draggingService.AllowedArea.Left - contents.Left);
          }
          
          if (!Equals(newOffsetY, shape.Position.Y) ||
              !Equals(newOffsetX, shape.Position.X))
          {
            // The rect is rebuilt only when an offset changed, and it keeps the shape's size.
            position = new Point(newOffsetX, newOffsetY);
            contents = new Rect(position, new Size(shape.Width, shape.Height));
          }
        }
      }

      RadDiagramPlacementService.Instance.Coerce(draggingService.AllowedArea, ref contents, ref position);
      // Position and size are written back on every call, whether or not they changed.
      shape.Position = new Point(position.X, position.Y);
      shape.Width    = contents.Width;
      shape.Height   = contents.Height;
    }

    /// <summary>
    /// Applies the same top and left shift and the same Coerce as the IShape overload, but to the
    /// node view model instead of a shape.
    /// </summary>
    private void FitWithinMargins(TemplateEditorNodeViewModel vm)
    {
      Point position = new Point(vm.Position.X, vm.Position.Y);
      Rect  contents = new Rect(position, new Size(vm.Width, vm.Height));

      var newOffsetX = vm.Position.X;
      var newOffsetY = vm.Position.Y;

      if (draggingService.AllowedArea != Rect.Empty)
      {
        if (!draggingService.AllowedArea.Contains(contents))
        {
          if (contents.Top < draggingService.AllowedArea.Top)
          {
            newOffsetY = newOffsetY + Math.Abs(draggingService.AllowedArea.Top - contents.Top);
          }

          if (contents.Left < draggingService.AllowedArea.Left)
          {
            newOffsetX = newOffsetX + (draggingService.AllowedArea.Left - contents.Left);
          }

          if (!Equals(newOffsetY, vm.Position.Y) ||
              !Equals(newOffsetX, vm.Position.X))
          {
            position = new Point(newOffsetX, newOffsetY);
            contents = new Rect(position, new Size(vm.Width, vm.Height));
          }
        }
      }

      RadDiagramPlacementService.Instance.Coerce(draggingService.AllowedArea, ref contents, ref position);

      // Each property is assigned only when it differs, so a node that already fits gets no
      // assignments.
      if (!Equals(vm.Position, position))
        vm.Position = new Point(position.X, position.Y);

      if (!Equals(vm.Width, contents.Width))
        vm.Width = contents.Width;

      if (!Equals(vm.Height, contents.Height))
        vm.Height = contents.Height;
    }

    /// <summary>
    /// Fits a container to its half of the margin area. A header (IsHeader exactly true) goes to
    /// headerRect and is pushed down and right. Anything else goes to footerRect and is pushed up
    /// if its bottom passes the footer bottom, and right if its left edge lies outside.
    /// </summary>
    private void FitWithinMargins(TemplateEditorContainerNodeViewModel vm)
    {
      var newOffsetX = vm.Position.X;
      var newOffsetY = vm.Position.Y;
      Point position = new Point(vm.Position.X, vm.Position.Y);
      Rect  contents = new Rect(position, new Size(vm.Width, vm.Height));

      if (vm.IsHeader == true)
      {
        if (headerRect != Rect.Empty)
        {
          if (!headerRect.Contains(contents))
          {
            if (contents.Top < headerRect.Top)
            {
              newOffsetY = newOffsetY + Math.Abs(headerRect.Top - contents.Top);
            }

            if (contents.Left < headerRect.Left)
            {
              newOffsetX = newOffsetX + (headerRect.Left - contents.Left);
            }

            if (!Equals(newOffsetY, vm.Position.Y) ||
                !Equals(newOffsetX, vm.Position.X))
            {
              position = new Point(newOffsetX, newOffsetY);
              contents = new Rect(position, new Size(vm.Width, vm.Height));
            }
          }
        }

        RadDiagramPlacementService.Instance.Coerce(headerRect, ref contents, ref position);
      }
      else
      {
        if (footerRect != Rect.Empty)
        {
          if (!footerRect.Contains(contents))
          {
            if (contents.Bottom > footerRect.Bottom)
            {
              // Example: with the footer bottom at 730 and the container bottom at 760, Y moves up
              // by 30.
              newOffsetY = newOffsetY - Math.Abs(footerRect.Bottom - contents.Bottom);
            }

            if (contents.Left < footerRect.Left)
            {
              newOffsetX = newOffsetX + (footerRect.Left - contents.Left);
            }

            if (!Equals(newOffsetY, vm.Position.Y) ||
                !Equals(newOffsetX, vm.Position.X))
            {
              position = new Point(newOffsetX, newOffsetY);
              contents = new Rect(position, new Size(vm.Width, vm.Height));
            }
          }
        }

        RadDiagramPlacementService.Instance.Coerce(footerRect, ref contents, ref position);
      }

      // Only changed values are assigned. These writes may raise the container's property changes,
      // which OnTemplateEditorContainerNodeViewModelPropertyChanged can clamp again.
      if (!Equals(vm.Position, position))
        vm.Position = new Point(position.X, position.Y);

      if (!Equals(vm.Width, contents.Width))
        vm.Width = contents.Width;

      if (!Equals(vm.Height, contents.Height))
        vm.Height = contents.Height;
    }

    /// <summary>
    /// Handles palette drops on the diagram surface. The dragged TemplateComponentTypeViewModel is
    /// read from the DataObject and added at the drop point in diagram coordinates. Drops carrying
    /// anything else are ignored but still marked handled.
    /// </summary>
    private void OnDiagramDrop(object sender, DragEventArgs e)
    {
      var tmvm = (e.Data as DataObject)?.GetData(typeof(TemplateComponentTypeViewModel)) as TemplateComponentTypeViewModel;

      if (tmvm != null)
        editorViewModel.AddComponent(tmvm.ComponentType, e.GetPosition(TemplateEditorDiagram));

      e.Handled = true;
    }

    /// <summary>
    /// Handles drops on a container shape. It maps the sender back to its container view model
    /// through the container generator and adds the component there. It is registered with
    /// handledEventsToo, and marking the drop handled keeps the diagram-level handler, which was
    /// added without that flag, from adding the component a second time.
    /// </summary>
    private void OnContainerDrop(object sender, DragEventArgs e)
    {
      var tmvm = (TemplateComponentTypeViewModel)(e.Data as DataObject)?.GetData(typeof(TemplateComponentTypeViewModel));
      var p    = TemplateEditorDiagram.TranslatePoint(e.GetPosition(TemplateEditorDiagram), TemplateEditorDiagram);

      if (((IContainerGenerator)TemplateEditorDiagram.ContainerGenerator).ItemFromContainer(sender) is TemplateEditorContainerNodeViewModel containerVm && tmvm != null)
        containerVm.AddComponent(tmvm.ComponentType, p);

      e.Handled = true;
    }

    /// <summary>
    /// On right button up, only shapes whose exact type is RadDiagramShape and that are under the
    /// mouse stay selected. Every shape of any other type is deselected.
    /// </summary>
    private void TemplateEditorDiagramOnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (sender is TemplateEditorRadDiagram te)
        foreach (var item in te.Shapes)
        {
          if (item.GetType() == typeof(RadDiagramShape))
            item.IsSelected = item.IsMouseOver;
          else
            item.IsSelected = false;
        }
    }

    /// <summary>
    /// Tracks container nodes as they enter and leave the diagram. On an add, only the first
    /// container view model is handled and fitted; if there is none, the first node view model is
    /// fitted instead.
    /// </summary>
    private void TemplateEditorDiagramOnItemsChanged(object sender, DiagramItemsChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Add)
      {
        if (e.NewItems.OfType<TemplateEditorContainerNodeViewModel>().Any())
        {
          var containerVm = e.NewItems.OfType<TemplateEditorContainerNodeViewModel>().FirstOrDefault();
          if (containerVm != null)
          {
            // The generated shape gets OnContainerDrop once, and the mapping records the shape so
            // removal can find it.
            if (TemplateEditorDiagram.ContainerGenerator.ContainerFromItem(containerVm) is RadDiagramContainerShape container)
            {
              if (!monitoredItems.Contains(container))
              {
                monitoredItems.Add(container);
                monitoredItemMapping.Add(containerVm, container);
                
                DragDropManager.AddDropHandler(container, OnContainerDrop, true);
              }
            }

            // The subscription sits outside the shape check, so the size and position clamping
            // applies even when no container shape was returned.
            containerVm.PropertyChanged += OnTemplateEditorContainerNodeViewModelPropertyChanged;
            templateEditorContainerNodeViewModelList.Add(containerVm);
          }

          FitWithinMargins(e.NewItems.OfType<TemplateEditorContainerNodeViewModel>().FirstOrDefault());
        }
        else if (e.NewItems.OfType<TemplateEditorNodeViewModel>().Any())
        {
          FitWithinMargins(e.NewItems.OfType<TemplateEditorNodeViewModel>().FirstOrDefault());
        }
      }

      if (e.Action == NotifyCollectionChangedAction.Remove)
      {
        if (e.OldItems.OfType<TemplateEditorContainerNodeViewModel>().Any())
        {
          var containerVm = e.OldItems.OfType<TemplateEditorContainerNodeViewModel>().FirstOrDefault();

          if (containerVm != null)
          {
            // If the generator still returns the shape, its handler is removed directly. Otherwise
            // the shape recorded at add time is used.
            if (TemplateEditorDiagram.ContainerGenerator.ContainerFromItem(containerVm) is RadDiagramContainerShape container)
            {
              if (monitoredItems.Contains(container))
              {
                monitoredItems.Remove(container);
                DragDropManager.RemoveDropHandler(container, OnContainerDrop);
              }

              if (monitoredItemMapping.ContainsKey(containerVm))
                monitoredItemMapping.Remove(containerVm);
            }
            else
            {
              if (monitoredItemMapping.ContainsKey(containerVm))
              {
                if (monitoredItems.Contains(monitoredItemMapping[containerVm]))
                {
                  monitoredItems.Remove(monitoredItemMapping[containerVm]);
                  DragDropManager.RemoveDropHandler(monitoredItemMapping[containerVm], OnContainerDrop);
                }

                monitoredItemMapping.Remove(containerVm);
              }
            }
          }
        }
      }

      // A reset only clears the two tracking collections.
      if (e.Action == NotifyCollectionChangedAction.Reset)
      {
        monitoredItems.Clear();
        monitoredItemMapping.Clear();
      }
    }

    /// <summary>
    /// Clamps a container view model after its own changes: Height to half the margin height and
    /// Width to the margin width. A footer container placed above the footer area is moved back to
    /// the footer's top-left corner. ignoreUpdates suppresses the events these writes raise.
    /// </summary>
    private void OnTemplateEditorContainerNodeViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ignoreUpdates == true)
        return;

      if (e.PropertyName == TypeUtil.GetPropertyName<TemplateEditorContainerNodeViewModel>(x => x.Height))
      {
        ignoreUpdates = true;

        if (sender is TemplateEditorContainerNodeViewModel containerVm)
        {
          // Example: a margin height of 700 caps a container's height at 350, the height of each
          // half.
          if (editorViewModel != null && containerVm.Height > (editorViewModel.MarginIndicatorHeight / 2))
            containerVm.Height = editorViewModel.MarginIndicatorHeight / 2;
        }

        ignoreUpdates = false;
      }

      if (e.PropertyName == TypeUtil.GetPropertyName<TemplateEditorContainerNodeViewModel>(x => x.Width))
      {
        ignoreUpdates = true;

        if (sender is TemplateEditorContainerNodeViewModel containerVm)
        {
          // With no view model, the lifted comparison against null is false, so Width is left
          // alone.
          if (containerVm.Width > editorViewModel?.MarginIndicatorWidth)
            containerVm.Width = editorViewModel.MarginIndicatorWidth;
        }

        ignoreUpdates = false;
      }

      if (e.PropertyName == TypeUtil.GetPropertyName<TemplateEditorContainerNodeViewModel>(x => x.Position))
      {
        ignoreUpdates = true;

        if (sender is TemplateEditorContainerNodeViewModel containerVm)
        {
          var position = new Point(containerVm.Position.X, containerVm.Position.Y);
          var contents = new Rect(position, new Size(containerVm.Width, containerVm.Height));

          if (containerVm.IsHeader != true)
          {
            if (footerRect != Rect.Empty)
            {
              if (!footerRect.Contains(contents))
              {
                // Example: with the footer rect at (40, 380), a footer container at Y = 200 moves
                // to (40, 380). A container that overshoots only at the bottom or the sides is not
                // moved here.
                if (contents.Top < footerRect.Top)
                  containerVm.Position = new Point(footerRect.X, footerRect.Y);
              }
            }
          }
        }

        ignoreUpdates = false;
      }
    }

    /// <summary>
    /// Restores what OnUnloaded removed. Each handler is removed and then added again, so it is
    /// attached exactly once whether or not an unload ran first.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      DataContextChanged -= OnDataContextChanged;
      DataContextChanged += OnDataContextChanged;
      // If the DataContext changed while the view was unloaded, the full change handler runs,
      // since it ignores its args. Otherwise only the view model subscription is renewed.
      if (!ReferenceEquals(editorViewModel, DataContext as TemplateEditorViewModel))
        OnDataContextChanged(this, default(DependencyPropertyChangedEventArgs));
      else if (editorViewModel != null)
      {
        editorViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        editorViewModel.PropertyChanged += ViewModelOnPropertyChanged;
      }

      TemplateEditorDiagram.ItemsChanged -= TemplateEditorDiagramOnItemsChanged;
      TemplateEditorDiagram.ItemsChanged += TemplateEditorDiagramOnItemsChanged;
      TemplateEditorDiagram.SelectionChanged -= TemplateEditorDiagramOnSelectionChanged;
      TemplateEditorDiagram.SelectionChanged += TemplateEditorDiagramOnSelectionChanged;
      TemplateEditorDiagram.MouseRightButtonUp -= TemplateEditorDiagramOnMouseRightButtonUp;
      TemplateEditorDiagram.MouseRightButtonUp += TemplateEditorDiagramOnMouseRightButtonUp;
      TemplateEditorDiagram.MouseLeftButtonUp -= TemplateEditorDiagram_OnMouseLeftButtonUp;
      TemplateEditorDiagram.MouseLeftButtonUp += TemplateEditorDiagram_OnMouseLeftButtonUp;
      TemplateEditorDiagram.ShapeClicked -= TemplateEditorDiagram_OnShapeClicked;
      TemplateEditorDiagram.ShapeClicked += TemplateEditorDiagram_OnShapeClicked;
      TemplateEditorDiagram.Resize -= TemplateEditorDiagram_OnSizeEvent;
      TemplateEditorDiagram.Resize += TemplateEditorDiagram_OnSizeEvent;

      foreach (var item in templateEditorContainerNodeViewModelList)
      {
        item.PropertyChanged -= OnTemplateEditorContainerNodeViewModelPropertyChanged;
        item.PropertyChanged += OnTemplateEditorContainerNodeViewModelPropertyChanged;
      }

      SetFitToPageScalingFactory();
    }

    /// <summary>
    /// Recomputes the fit-to-page factor whenever the surrounding area changes size.
    /// </summary>
    private void TemplateEditorDiagramArea_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      SetFitToPageScalingFactory();
    }

    /// <summary>
    /// Finds the scale at which the diagram fits inside its surrounding area with 20 pixels to
    /// spare in each direction. The smaller of the two ratios wins, so both dimensions fit.
    /// Example: an area of 820 x 1020 and a diagram of 800 x 1200 give ratios of 1.0 and 0.833, so
    /// the factor is 0.833.
    /// </summary>
    private void SetFitToPageScalingFactory()
    {
      if (editorViewModel != null)
      {
        var factorX = (TemplateEditorDiagramArea.ActualWidth - 20) / TemplateEditorDiagram.ActualWidth;
        var factorY = (TemplateEditorDiagramArea.ActualHeight - 20) / TemplateEditorDiagram.ActualHeight;

        editorViewModel.FitToPageScalingFactor = factorX < factorY ? factorX : factorY;
      }
    }

    /// <summary>
    /// Chooses the area a selected item may be resized within. A container gets its header or
    /// footer half. A plain node gets the half of the container holding it, or the whole margin
    /// area if no container holds it. Any other item gets the whole margin area. Types are matched
    /// exactly, so subclasses take the last branch.
    /// </summary>
    private void TemplateEditorDiagramOnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      TemplateEditorRadDiagram diag = (TemplateEditorRadDiagram)sender;

      if (diag?.SelectedItem == null)
        return;

      var         selectedItem = diag.SelectedItem;

      if (selectedItem.GetType() == typeof(TemplateEditorContainerNodeViewModel))
      {
        var vm = selectedItem as TemplateEditorContainerNodeViewModel;
        if (vm != null && vm.IsHeader == true)
          UpdateResizingService(headerRect);
        else
          UpdateResizingService(footerRect);
      }
      else if (selectedItem.GetType() == typeof(TemplateEditorNodeViewModel))
      {
        TemplateEditorNodeViewModel templateEditorNodeVm = selectedItem as TemplateEditorNodeViewModel;
        if (templateEditorNodeVm != null)
        {
          Rect resizingRect = dragRect;

          editorViewModel.GraphSource.Items.GetEnumerator().Reset();
          // The loop does not stop at a match, so the last container holding the node decides the
          // area.
          foreach (var item in editorViewModel.GraphSource.Items)
          {
            var containerVm = item as TemplateEditorContainerNodeViewModel;
            if (containerVm != null && containerVm.IsItemInThisContainer(templateEditorNodeVm))
              resizingRect = containerVm.IsHeader == true ? headerRect : footerRect;
          }

          UpdateResizingService(resizingRect);
        }
      }
      else
        UpdateResizingService(dragRect);
    }

    /// <summary>
    /// Sets the resize area and then re-fits every shape. The re-fit uses the dragging service's
    /// area, not the rect passed here.
    /// </summary>
    private void UpdateResizingService(Rect resizingRect)
    {
      resizingService.AllowedArea = resizingRect;

      foreach (var shape in TemplateEditorDiagram.Shapes)
      {
          FitWithinMargins(shape);
      }
    }

    /// <summary>
    /// While either Shift key is down, the click is marked handled, so handlers that skip handled
    /// events do not process it.
    /// </summary>
    private void TemplateEditorDiagram_OnShapeClicked(object sender, ShapeRoutedEventArgs e)
    {
      if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        e.Handled = true;
    }

    /// <summary>
    /// Each release of the left button switches the diagram back to the first tool in the tool
    /// service's list.
    /// </summary>
    private void TemplateEditorDiagram_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      toolService.ActivateTool(toolService.ToolList[0].Name);
    }
  }
}
