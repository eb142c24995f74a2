/*
 * Lines up every selected diagram item against the first selected item, horizontally or
 * vertically, depending on the AlignmentOptions value passed as the command parameter. The diagram
 * comes from Attach on the base class. Its selection-change handler raises CanExecuteChanged, so
 * the command becomes available only once two or more items are selected.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using ValbeLia.BrisaLor.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;

namespace ValbeLia.BrisaLor.Commands
{
  [ExcludeFromCodeCoverage]
  public class AlignCommand : RadDiagramSelectionChangedBasedCommand, ICommand
  {
    public void Execute(object parameter)
    {
      var alignmentOption = (AlignmentOptions)parameter;
      var first = RadDiagram?.SelectedItems.FirstOrDefault();
      if (first == null)
      {
        return;
      }

      // The first selected item is the reference. It is also visited in the loop below, where each
      // formula leaves its position unchanged.
      var refItem = RadDiagram.ContainerGenerator.ContainerFromItem(first);
      if (refItem == null)
      {
        return;
      }

      foreach (var item in RadDiagram.SelectedItems)
      {
        var container = RadDiagram.ContainerGenerator.ContainerFromItem(item);
        if (container == null)
        {
          continue;
        }

        switch (alignmentOption)
        {
          case AlignmentOptions.Left:
            container.X = refItem.X;
            break;

          case AlignmentOptions.Right:
            // Right edges match: with reference X 100 and width 50, a 20-wide item gets X 130.
            container.X = refItem.X + refItem.ActualWidth - container.ActualWidth;
            break;

          case AlignmentOptions.Center:
            // Centres match: with reference X 100 and width 50, a 20-wide item gets X 100 + 25 -
            // 10 = 115.
            container.X = refItem.X + (refItem.ActualWidth / 2) - (container.ActualWidth / 2);
            break;

          case AlignmentOptions.Top:
            container.Y = refItem.Y;
            break;

          case AlignmentOptions.Bottom:
            container.Y = refItem.Y + refItem.ActualHeight - container.ActualHeight;
            break;

          case AlignmentOptions.Middle:
            container.Y = refItem.Y + (refItem.ActualHeight / 2) - (container.ActualHeight / 2);
            break;
        }
      }
    }

    public bool CanExecute(object parameter)
    {
      return RadDiagram != null && RadDiagram.SelectedItems.Count() > 1;
    }

   
  }
}
