/*
 * Base for diagram commands that hold a RadDiagram and raise CanExecuteChanged whenever its
 * selection changes.
 */
using System;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace ValbeLia.BrisaLor.Commands
{
  public abstract class RadDiagramSelectionChangedBasedCommand
  {
    protected RadDiagram RadDiagram;
    public event EventHandler CanExecuteChanged;
    /// <summary>
    /// Unhooks the previously attached diagram before hooking the new one, so re-attaching does not
    /// leave an extra subscription.
    /// </summary>
    public void Attach(RadDiagram radDiagram)
    {
      if (RadDiagram != null)
      {
        RadDiagram.SelectionChanged -= RadDiagramOnSelectionChanged;
      }
      RadDiagram = radDiagram;
      RadDiagram.SelectionChanged += RadDiagramOnSelectionChanged;
    }

    public void RadDiagramOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
      CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
    protected void RaiseCanExecuteChanged()
    {
      CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
  }
}
