/*
 * Mirrors the multi-selection of two list boxes into the view model's add and remove collections
 * on every selection change; each handler fetches its target collection from the DataContext and
 * passes it to a shared copy routine.
 */
using System.Linq;
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    /// <summary>
    /// Interaction logic for PatientListSelectorView.xaml
    /// </summary>
    public partial class PatientListSelectorView : UserControl
    {
        #region Constructor

        public PatientListSelectorView()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// The patients chosen in either list are the ones the add and remove commands move.
        /// </summary>
        private void PatientsList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Copy(PatientsList, (DataContext as PatientListSelectorViewModel)?.SelectedPatientAdd);
        }

        private void SelectedPatientsList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Copy(SelectedPatientsList, (DataContext as PatientListSelectorViewModel)?.SelectedPatientRemove);
        }

        private static void Copy(ListBox list, System.Collections.ObjectModel.ObservableCollection<PatientDemographicsViewModel> selection)
        {
            // When the DataContext is not that view model, the collection is null and the
            // selection is ignored.
            if (selection == null)
            {
                return;
            }

            // Clearing before refilling keeps the collection equal to the current selection, so
            // deselecting one of three patients leaves two.
            selection.Clear();
            // OfType drops selected items of any other type.
            foreach (var patient in list.SelectedItems.OfType<PatientDemographicsViewModel>())
            {
                selection.Add(patient);
            }
        }
    }
}
