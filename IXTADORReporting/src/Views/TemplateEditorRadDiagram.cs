/*
 * Diagram that flags each selected TemplateEditorNodeViewModel as deleting before running the
 * standard delete command.
 */
using Telerik.Windows.Controls;
using System.Windows.Input;

namespace ValbeLia.BrisaLor.Views
{
    public class TemplateEditorRadDiagram : RadDiagram
    {
        protected override void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var item in this.SelectedItems)
            {
                if (item is TemplateEditorNodeViewModel)
                {
                    (item as TemplateEditorNodeViewModel).IsDeleting = true;
                }
            }

            // The flags are set before this call, so they are already true while the base delete
            // runs.
            base.OnDeleteCommandExecutedOverride(sender, e);
        }
    }
}
