/*
 * Code-behind that copies each list box's current selection into a collection on the view model.
 * It rebuilds that collection on every selection change, so the collection holds exactly the items
 * selected at that moment.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using ValbeLia.IxtadorCoreReporting.Data;

namespace ValbeLia.IxtadorSuiteCore.ExportImport
{
    /// <summary>
    /// Interaction logic for TemplateExportView.xaml: the lists' selections go to the view model's
    /// SelectedItemsAdd and SelectedItemsRemove, which its add and remove commands move.
    /// </summary>
    public partial class TemplateExportView : UserControl
    {
        public TemplateExportView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null while the DataContext is unset or of another type; Copy then returns without
        /// touching anything.
        /// </summary>
        private TemplateExportViewModel ViewModel => DataContext as TemplateExportViewModel;

        private void OnChoiceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Copy(ChoiceListBox.SelectedItems, ViewModel?.SelectedItemsAdd);
        }

        private void OnPickedSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Copy(PickedListBox.SelectedItems, ViewModel?.SelectedItemsRemove);
        }

        private static void Copy(IList selection, ObservableCollection<TemplateInfo> target)
        {
            if (target == null)
            {
                return;
            }

            // Cleared first so deselected items drop out; only TemplateInfo entries are copied and
            // other items are skipped.
            target.Clear();
            foreach (var item in selection.OfType<TemplateInfo>())
            {
                target.Add(item);
            }
        }
    }
}
