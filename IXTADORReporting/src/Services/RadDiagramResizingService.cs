using ValbeLia.BrisaLor.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ValbeLia.BrisaLor.Services
{
   /// <summary>
   /// Extends the resizing service for the Report Designer and Manual Print Request Pagination designer to account for the unique view models used in the IXTADOR Reporting implementation of Telerik's RadDiagram control.
   /// </summary>
   public class RadDiagramResizingService : ResizingService
   {
      /// <summary>
      /// The RadDiagram used by each implementation of the designer.
      /// </summary>
      private readonly RadDiagram diagram;

      /// <summary>
      /// The last known location of the mouse.
      /// </summary>
      private Point lastPoint;

      /// <summary>
      /// A collection of the most recently selected elements.
      /// </summary>
      private IEnumerable<IDiagramItem> newSelectedItems;

      /// <summary>
      /// The current resize direction.
      /// </summary>
      private ResizeDirection resizeDirection;

      /// <summary>
      /// Initializes a new instance of the RadDiagramResizingService class.
      /// </summary>
      /// <param name="diagram">The diagram the service works on.</param>
      public RadDiagramResizingService(RadDiagram diagram) : base(diagram)
      {
         this.diagram = diagram;
      }

      /// <summary>
      /// Gets or sets the area outside of the page area and inside the page margins.
      /// </summary>
      public Rect AllowedArea { get; set; }

      /// <summary>
      /// Initializes the custom resize service for this implementation.
      /// </summary>
      /// <param name="newSelectedItems">The most recent collection of items selected.</param>
      /// <param name="adornerAngle">The adorner angle.</param>
      /// <param name="adornerBounds">The bounds of the item selected.</param>
      /// <param name="resizingDirection">The resizing direction (top, bottom, left, right, etc.).</param>
      /// <param name="startPoint">The start point of the drag operation.</param>
      public override void InitializeResize(IEnumerable<IDiagramItem> newSelectedItems, double adornerAngle, Rect adornerBounds,
         ResizeDirection resizingDirection, Point startPoint)
      {
         // Selection and direction are kept so CalculateNewDelta can apply per-item limits during
         // the drag.
         this.newSelectedItems = newSelectedItems;
         this.lastPoint = startPoint;
         this.resizeDirection = resizingDirection;
         base.InitializeResize(newSelectedItems, adornerAngle, adornerBounds, resizingDirection, startPoint);
      }

      /// <summary>
      /// Calculates the new point where the mouse is.
      /// </summary>
      /// <param name="newPoint">The mouse's current location.</param>
      /// <returns>The Point after all height and width issues have been addressed.</returns>
      protected override Point CalculateNewDelta(Point newPoint)
      {
         // Calculate resize direction
         var resizeHeight = true;
         var resizeWidth = true;
         TemplateEditorContainerNodeViewModel containerEditor = null;
         if (newSelectedItems != null)
         {
            // Any container in the selection locks width for the whole selection.
            if (this.newSelectedItems.Any(newSelectedItem => newSelectedItem.Content is TemplateEditorContainerNodeViewModel))
            {
               resizeWidth = false;
               // Only the first container is examined, even if several are selected.
               var editor = this.newSelectedItems.First(x => x.Content is TemplateEditorContainerNodeViewModel).Content as TemplateEditorContainerNodeViewModel;
               if (editor != null)
               {
                  containerEditor = editor;
                  if (editor.IsHeader)
                  {
                     // A header container cannot change height when dragged from these two
                     // diagonal directions.
                     if (resizeDirection == ResizeDirection.TopRightBottomLeft || resizeDirection == ResizeDirection.TopLeftBottomRight)
                     {
                        resizeHeight = false;
                     }
                  }
                  else
                  {
                     // A non-header container cannot change height when dragged from these two
                     // diagonal directions.
                     if (resizeDirection == ResizeDirection.BottomRightTopLeft || resizeDirection == ResizeDirection.BottomLeftTopRight)
                     {
                        resizeHeight = false;
                     }
                  }
               }
            }

            // A single node that cannot resize locks both axes for every selected item.
            if (this.newSelectedItems.Any(newSelectedItem => newSelectedItem.Content is TemplateEditorNodeViewModel && !(newSelectedItem.Content as TemplateEditorNodeViewModel).CanResize))
            {
               resizeWidth = resizeHeight = false;
            }
         }

         // The base delta is always computed, then zeroed per locked axis: (12, 8) with width
         // locked becomes (0, 8).
         var point = base.CalculateNewDelta(newPoint);
         if (containerEditor != null)
         {
            // Told after the base calculation whether height may change in this step.
            containerEditor.SetFromRadDiagramResizingServiceValue(resizeHeight);
         }
         
         return new Point(resizeWidth ? point.X : 0, resizeHeight ? point.Y : 0);
      }

      /// <summary>
      /// Resizes the item based on constraints applied in the other overrides.
      /// </summary>
      /// <param name="newPoint">The new point where the mouse is.</param>
      public override void Resize(Point newPoint)
      {
         // The point is pulled into AllowedArea before the base resize, so a drag cannot push
         // items past the page margins.
         RadDiagramPlacementService.Instance.Coerce(this.AllowedArea, ref newPoint);
         base.Resize(newPoint);
         // Stores the coerced point, not the raw mouse point.
         lastPoint = newPoint;
      }
   }
}
