/*
 * Limits drag and drop in the pages list box to reordering within the same control. On drop, each
 * dragged page view model is asked to move itself to one past the insert index.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Telerik.Windows.DragDrop.Behaviors;
using ValbeLia.IxtadorCoreReporting.Views;


namespace ValbeLia.BrisaLor.Converters
{
  [ExcludeFromCodeCoverage]
  public class PagesListBoxDragDropBehavior : ListBoxDragDropBehavior
  {
    public override bool CanStartDrag(DragDropState state)
    {
      return base.CanStartDrag(state);
    }

    public override bool CanDrop(DragDropState state)
    {
      return state.IsSameControl;
    }

    public override void Drop(DragDropState state)
    {
      foreach (var draggedItem in state.DraggedItems)
      {
        (draggedItem as PageViewModel)?.MovePage(state.InsertIndex+1);
      }
    }
  }


}
