/*
 * Resizes every selected diagram item to the width, height or both of the first selected item, as
 * chosen by the SameSizeOptions parameter, once two or more items are selected. For template
 * editor nodes, the new size is passed to the underlying report component through OnResizeEnded.
 * The item is then shifted left or up so it stays inside the diagram minus fixed right and bottom
 * margins.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ValbeLia.BrisaLor.Views;
using Telerik.Windows.Controls.Diagrams;

namespace ValbeLia.BrisaLor.Commands
{
  [ExcludeFromCodeCoverage]
  public class MakeSameSizeCommand : RadDiagramSelectionChangedBasedCommand, ICommand
  {
    private const int RightMargin = 24;
    private const int BottomMargin = 84;
    public void Execute(object parameter)
    {
      var alignmentOption = (SameSizeOptions)parameter;
      var first = RadDiagram?.SelectedItems.FirstOrDefault();
      if (first == null)
      {
        return;
      }

      var refItem = RadDiagram.ContainerGenerator.ContainerFromItem(first);
      if (refItem == null)
      {
        return;
      }

      // Captured once before the loop from the rendered size, so later assignments to Width and
      // Height in the loop do not change the target size.
      double sizeX = refItem.ActualWidth;
      double sizeY = refItem.ActualHeight;


      foreach (var item in RadDiagram.SelectedItems)
      {
        var radDiagramItem = RadDiagram.ContainerGenerator.ContainerFromItem(item);
        if (radDiagramItem == null)
        {
          continue;
        }

        
        radDiagramItem.Width = (alignmentOption == SameSizeOptions.Width || alignmentOption == SameSizeOptions.Both) ? sizeX : radDiagramItem.Width;
        radDiagramItem.Height = (alignmentOption == SameSizeOptions.Height || alignmentOption == SameSizeOptions.Both) ? sizeY : radDiagramItem.Height;

        if (item is TemplateEditorNodeViewModel node)
        {
          var size = new Size(radDiagramItem.Width, radDiagramItem.Height);
          var parentComponent = node.TemplateComponentViewModel?.ReportComponent;
          parentComponent?.OnResizeEnded(size);
          FitRadDiagramItemWithinMargins(radDiagramItem);
        }
      }
     
    }

    private void FitRadDiagramItemWithinMargins(RadDiagramItem radDiagramItem)
    {
      // Example: a diagram width of 800 leaves 776 usable. An item at X 700 with width 100 ends at
      // 800, so it moves to X 800 - (100 + 24) = 676.
      if (radDiagramItem.X + radDiagramItem.Width > RadDiagram.Width - RightMargin)
      {
        radDiagramItem.X = RadDiagram.Width - (radDiagramItem.Width + RightMargin);
      }

      if (radDiagramItem.Y + radDiagramItem.Height > RadDiagram.Height - BottomMargin)
      {
        radDiagramItem.Y = RadDiagram.Height - (radDiagramItem.Height + BottomMargin);
      }
    }

    public bool CanExecute(object parameter)
    {
      return RadDiagram != null && RadDiagram.SelectedItems.Count() > 1;
    }

    
  }
}
