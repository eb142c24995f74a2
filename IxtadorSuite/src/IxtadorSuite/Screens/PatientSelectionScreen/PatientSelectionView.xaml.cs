/*
 * Keeps the sessions list's first column filling the width the other columns leave, and forwards
 * the expander's Collapsed and Expanded events to static handlers on PatientSelectionViewModel. On
 * unload it detaches all three handlers and disposes the view model found in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    public partial class PatientSelectionView
    {
        public PatientSelectionView()
        {
            InitializeComponent();
            SessionsList.SizeChanged += SessionsListOnSizeChanged;
            RadExpanderPatientSelection.Collapsed += PatientSelectionViewModel.RadExpanderPatientCollapsed;
            RadExpanderPatientSelection.Expanded += PatientSelectionViewModel.RadExpanderPatientExpanded;
        }

        private void SessionsListOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            var listView = sender as ListView;
            var gridView = listView?.View as GridView;

            if (gridView == null)
            {
                return;
            }

            // Example: a 600 wide list with a 17 wide scroll bar leaves 573; other columns of 200
            // and 150 leave 223 for column 0, and anything below 50 is raised to 50.
            double remainingWidth = listView.ActualWidth - System.Windows.SystemParameters.VerticalScrollBarWidth - 10;

            for (int i = 1; i < gridView.Columns.Count; i++)
            {
                remainingWidth -= gridView.Columns[i].ActualWidth;
            }

            gridView.Columns[0].Width = remainingWidth < 50 ? 50 : remainingWidth;
        }

        private void PatientSelectionView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            SessionsList.SizeChanged -= SessionsListOnSizeChanged;
            RadExpanderPatientSelection.Collapsed -= PatientSelectionViewModel.RadExpanderPatientCollapsed;
            RadExpanderPatientSelection.Expanded -= PatientSelectionViewModel.RadExpanderPatientExpanded;
            (DataContext as PatientSelectionViewModel)?.Dispose();
        }
    }
}
