/*
 * The code-behind for a batch-test screen. It lets tests be dragged from the unassigned-tests list
 * onto the patient list, sorts three list views when a column header is clicked, and repairs
 * selection changes in the unassigned list. The view model is read from DataContext only when the
 * control loads, so every handler that uses viewModel depends on Loaded having found a
 * BatchTestBatteriesViewModel. A drag builds a payload holding a DropIndicationDetails object.
 * Drag-over updates that same object and the view model's patient fields, and the drop asks the
 * view model to assign tests. Each list keeps its own HeaderClickSortData, so sort direction and
 * header arrows are tracked per list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Source.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using DragDropEffects = System.Windows.DragDropEffects;

namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests
{
    /// <summary>
    /// Interaction logic for BatchTestBatteriesView.xaml
    /// </summary>
    public partial class BatchTestBatteriesView : UserControl, IComponentConnector, IStyleConnector
    {
        #region data members

        /// <summary>
        /// Assigned in OnLoaded from DataContext; it is null before then, and stays null if
        /// DataContext is some other type.
        /// </summary>
        private BatchTestBatteriesViewModel viewModel;

        /// <summary>
        /// Header text and property name pairs for the patient list. GetSortBy uses them to turn
        /// the clicked header's text into the property name for a SortDescription; the other two
        /// lists take their columns from the view model instead.
        /// </summary>
        private readonly ObservableCollection<BatchDataGridViewColumn> patientColumns = new ObservableCollection<BatchDataGridViewColumn>()
        {
            new BatchDataGridViewColumn {Header = Properties.Resources.LastNamePhrase, BindingFieldName = "LastName" },
            new BatchDataGridViewColumn {Header = Properties.Resources.FirstNamePhrase, BindingFieldName = "FirstName" },
            new BatchDataGridViewColumn {Header = Properties.Resources.BirthDateLabelPhrase, BindingFieldName = "Birthdate" },
            new BatchDataGridViewColumn {Header = Properties.Resources.PatientIdPhrase, BindingFieldName = "Id" },
        };

        /// <summary>
        /// Sort state for the patient list; SearchTermChanged also reads it to reapply the last
        /// patient sort.
        /// </summary>
        private readonly HeaderClickSortData patientHeaderClickSortData;

        private readonly HeaderClickSortData unassignedtestsHeaderClickSortData;

        private readonly HeaderClickSortData assignedtestsHeaderClickSortData;

        /// <summary>
        /// Points at the sort state of the list whose header was clicked. It is set at the start of
        /// GridViewColumnHeaderOnClick, before GetListSortDirection and SetColumnsArrow read it.
        /// </summary>
        private HeaderClickSortData currentHeaderClickSortData;

        /// <summary>
        /// True only while UnassignedList_MouseLeftButtonUp replays a held-back selection change;
        /// it sends that replay to RedoSelectionChanged.
        /// </summary>
        private bool mouseLeftButtonUpEvent;

        /// <summary>
        /// Holds a removal-only selection change that was undone, until the next left button
        /// release in the unassigned list replays it.
        /// </summary>
        private SelectionChangedEventArgs selectionChangedEventArgs;

        /// <summary>
        /// Assigning null as a column's HeaderTemplate removes its sort arrow.
        /// </summary>
        private const DataTemplate NoArrow = null;


        #endregion data members



        #region constructor

        public BatchTestBatteriesView()
        {
            InitializeComponent();

            // The view model and the dynamic columns come from DataContext, so they are set up on
            // Loaded rather than here.
            Loaded += OnLoaded;

            // The final true argument registers for drag events even when they are already marked
            // handled.
            bool addDragInitializeHandler = true;
            DragDropManager.AddDragInitializeHandler(UnassignedListView, UnassignedListViewOnDragInitialize, addDragInitializeHandler);
            DragDropManager.AddGiveFeedbackHandler(UnassignedListView, UnassignedListViewOnGiveFeedback);
            DragDropManager.AddDragDropCompletedHandler(UnassignedListView, UnassignedListViewOnDragCompleted);

            bool addDragOverHandler = true;
            DragDropManager.AddDragOverHandler(PatientListView, PatientListItemOnDragOver, addDragOverHandler);

            bool addDropHandler = true;
            DragDropManager.AddDropHandler(PatientListView, PatientListOnDrop, addDropHandler);

            // One sort state per list, so clicking a header in one list does not change the
            // direction or arrows of another.
            patientHeaderClickSortData = new HeaderClickSortData();

            unassignedtestsHeaderClickSortData = new HeaderClickSortData();

            assignedtestsHeaderClickSortData = new HeaderClickSortData();
        }

        #endregion constructor


        #region DragDrop

        /// <summary>
        /// Determines if a unassignedtests item can be dragged.
        /// </summary>
        private void UnassignedListViewOnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            // Only drags that start on the unassigned list are handled; any other sender leaves
            // the event untouched and no payload is set.
            if (!Equals(sender, UnassignedListView))
                return;

            var unassignedListView = e.OriginalSource as ListView;
            if (unassignedListView == null)
                return;

            // Pressing on a column header or a scroll bar returns before any payload is set, so
            // header clicks for sorting and scrolling do not start a drag.
            var headersList = unassignedListView.ChildrenOfType<GridViewColumnHeader>().ToList();
            if (headersList.Any(header => header.IsMouseOver))
                return;

            var scrollList = unassignedListView.ChildrenOfType<ScrollBar>().ToList();
            if (scrollList.Any(s => s.IsMouseOver))
                return;

            // The original source has already been checked to be the list view, so this is the
            // list view's own data context; it is later cast to BatchTestBatteriesViewModel, and
            // that cast throws for any other type.
            var draggedItem = ((FrameworkElement)e.OriginalSource).DataContext;

            // DropCount is the number of tests currently selected; a count above 1 switches the
            // drag visual to multiple-item mode.
            DropIndicationDetails dropDetails = new DropIndicationDetails()
            {
                DropCount = viewModel.SelectedUnassignedTests.Count,
            };

            // The same DropIndicationDetails instance travels in the payload, so
            // PatientListItemOnDragOver changes this object directly while the drag continues.
            IDragPayload payLoad = DragDropPayloadManager.GeneratePayload(null);
            payLoad.SetData("DraggedItem", draggedItem);
            payLoad.SetData("DropDetails", dropDetails);
            e.Data = payLoad;

            var testTypeDragged = ((BatchTestBatteriesViewModel)draggedItem).TestFamily;

            // Tympanometry drags use one drag template and every other test family uses the other.
            e.DragVisual = new DragVisual
            {
                Content = dropDetails.Message,
                IsDraggingMultipleItems = dropDetails.DropCount > 1,
                ContentTemplate = Equals(testTypeDragged, TestFamily.Tympanometry) ? Resources["DraggedItemTemplateAllegro"] as DataTemplate : Resources["DraggedItemTemplateAmtas"] as DataTemplate
            };

            // Setting the offset to the start point keeps the visual at the same position relative
            // to the pointer as where the press began.
            e.DragVisualOffset = e.RelativeStartPoint;
            e.AllowedEffects = DragDropEffects.All;
            e.Handled = true;
        }

        /// <summary>
        /// Once dragging, show the arrow cursor.
        /// </summary>
        private void UnassignedListViewOnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // The arrow cursor is shown for the whole drag, whatever effect the target reports.
            e.SetCursor(Cursors.Arrow);
            e.Handled = true;
        }

        private void UnassignedListViewOnDragCompleted(object sender, DragDropCompletedEventArgs e)
        {
            if (!Equals(sender, UnassignedListView))
                return;

            e.Handled = true;
        }

        /// <summary>
        /// Find out which item in the patient list is being dragged
        /// over.
        /// </summary>
        private void PatientListItemOnDragOver(object sender, DragEventArgs e)
        {
            // Cleared first, so if the pointer is not over a patient row, PatientListOnDrop finds
            // null and does nothing.
            viewModel.CurrentDraggedOverPatient = null;

            var item = e.OriginalSource as ListViewItem;
            if (item == null)
            {
                // The original source is usually an element inside the row, so the code walks up
                // the visual tree to the ListViewItem that contains it.
                item = FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);
                if (item == null)
                    return;
            }

            var listView = sender as ListView;
            if (listView == null)
                return;

            DropIndicationDetails dropDetails = DragDropPayloadManager.GetDataFromObject(e.Data, "DropDetails") as DropIndicationDetails;

            var patientBeingDraggedOver = item.DataContext as PatientBatchTestBatteriesViewModel;

            if (dropDetails == null || patientBeingDraggedOver == null)
                return;

            // The chained assignment gives all three the same patient, so dragging over a row also
            // selects that patient.
            dropDetails.CurrentDraggedOverItem = viewModel.CurrentDraggedOverPatient = viewModel.SelectedPatient = patientBeingDraggedOver;

            int indexOfItemBeingDraggedOver = listView.Items.IndexOf(patientBeingDraggedOver);

            var itemBeingDragged = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedItem");
            // The dragged item comes from outside the patient list, so IndexOf here normally
            // returns -1.
            int indexOfItemBeingDragged = listView.Items.IndexOf(itemBeingDragged);

            //Figure out if the drop is before or after the target based on where the mouse pointer is relativ to 
            //the item being dragged OVER

            //If at the last item and the last element is picked, the drop always goes after
            if (indexOfItemBeingDraggedOver >= (listView.Items.Count - 1) && dropDetails.CurrentDropPosition == DropPosition.After)
            {
                // Example: with 5 patients, hovering index 4 with the After position gives
                // DropIndex 4.
                dropDetails.DropIndex = indexOfItemBeingDraggedOver;
                return;
            }

            // Adjusts the target for the dragged item's old index. Example: dragged index -1 and
            // hovered index 2 give 1, so Before yields 1 and After yields 2. With dragged index 3
            // and hovered index 2, Before yields 2 and After yields 3.
            indexOfItemBeingDraggedOver = (indexOfItemBeingDragged > indexOfItemBeingDraggedOver)
                ? indexOfItemBeingDraggedOver
                : indexOfItemBeingDraggedOver - 1;

            dropDetails.DropIndex = dropDetails.CurrentDropPosition == DropPosition.Before
                ? indexOfItemBeingDraggedOver
                : indexOfItemBeingDraggedOver + 1;
        }

        private void PatientListOnDrop(object sender, DragEventArgs e)
        {
            // The drop handler is attached to the patient list only, so the sender check normally
            // passes.
            var isPatientSender = Equals(sender, PatientListView);

            // This only checks that at least one unassigned test is selected; which tests get
            // assigned is decided by DropTestsToPatient.
            BatchTestBatteryViewModel testFound = UnassignedListView.SelectedItem as BatchTestBatteryViewModel;

            if (!isPatientSender || viewModel.CurrentDraggedOverPatient == null || testFound == null)
                return;

            // The view model performs the assignment to CurrentDraggedOverPatient, which was set
            // during drag-over.
            viewModel.DropTestsToPatient();

            e.Handled = true;
        }

        #endregion DragDrop


        #region sorting

        /// <summary>
        /// A click is checked, mapped to its list's sort state, turned into a property name and
        /// direction, and applied. The arrows are then updated, and finally the state is saved for
        /// the next click.
        /// </summary>
        private void GridViewColumnHeaderOnClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (!HandleHeaderClicked(headerClicked))
                return;

            ListView listView = sender as ListView;
            // An unrecognised list name gives a new, temporary sort state, so nothing about that
            // click is kept.
            currentHeaderClickSortData = GetCurrentHeaderClickSortData(listView?.Name);

            string sortBy = GetSortBy(headerClicked?.Column.Header.ToString(), listView);

            ListSortDirection listSortDirection = GetListSortDirection(headerClicked);

            SortListView(sortBy, listSortDirection, listView);

            SetColumnsArrow(headerClicked, listSortDirection);

            //Save last header clicked, sortBy, and last direction
            currentHeaderClickSortData.LastHeaderClicked = headerClicked;
            // Saved only after SetColumnsArrow, because that method still needs the previous
            // header to clear its arrow.
            currentHeaderClickSortData.LastSortBy = sortBy;
            currentHeaderClickSortData.LastSortDirection = listSortDirection;
        }

        private bool HandleHeaderClicked(GridViewColumnHeader headerClicked)
        {
            // The Padding header is the filler area to the right of the last column and never
            // sorts.
            return headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding
                                          && ValidSortHeader(headerClicked);
        }

        private bool ValidSortHeader(GridViewColumnHeader headerClicked)
        {
            string headerClickedText = headerClicked.Column.Header.ToString();
            // Headers whose text is Delete or Unassign never start a sort.
            return !Equals(headerClickedText, "Delete") && !Equals(headerClickedText, "Unassign");
        }

        private HeaderClickSortData GetCurrentHeaderClickSortData(string listViewName)
        {
            // The default is returned for unknown list names and is not one of the stored states.
            var current = new HeaderClickSortData();
            if (Equals("UnassignedListView", listViewName))
            {
                current = unassignedtestsHeaderClickSortData;
            }
            else if (Equals("AssignedListView", listViewName))
            {
                current = assignedtestsHeaderClickSortData;
            }
            else if (Equals("PatientListView", listViewName))
            {
                current = patientHeaderClickSortData;
            }
            return current;
        }

        private void SetColumnsArrow(GridViewColumnHeader headerClicked, ListSortDirection listSortDirection)
        {
            //On same column, just alternate direction
            if (listSortDirection == ListSortDirection.Ascending)
            {
                // The chosen arrow template replaces the clicked column's header template.
                headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
            }
            else
            {
                headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
            }

            //On different column, reset previous column to no arrow
            if (currentHeaderClickSortData.LastHeaderClicked != null && !Equals(currentHeaderClickSortData.LastHeaderClicked, headerClicked))
            {
                // When a different column in the same list is clicked, the previous column's arrow
                // is removed.
                currentHeaderClickSortData.LastHeaderClicked.Column.HeaderTemplate = NoArrow;
            }
        }

        private ListSortDirection GetListSortDirection(GridViewColumnHeader headerClicked)
        {
            // Example: the first click on a column sorts Ascending, a second click on it sorts
            // Descending and a third sorts Ascending again. Clicking another column starts over at
            // Ascending.
            return !Equals(headerClicked, currentHeaderClickSortData.LastHeaderClicked)
                ? ListSortDirection.Ascending
                : (currentHeaderClickSortData.LastSortDirection == ListSortDirection.Ascending)
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending;
        }

        private string GetSortBy(string header, ListView listView)
        {
            // The first column whose Header matches the clicked text wins. An empty result makes
            // SortListView return without sorting.
            foreach (BatchDataGridViewColumn column in GetColumns(listView.Name))
            {
                if (!Equals(column.Header, header))
                    continue;

                return column.BindingFieldName;
            }

            return string.Empty;
        }

        private ObservableCollection<BatchDataGridViewColumn> GetColumns(string listViewName)
        {
            // An unrecognised list name gives an empty collection, which leads GetSortBy to return
            // an empty string.
            var columns = new ObservableCollection<BatchDataGridViewColumn>();
            if (Equals("UnassignedListView", listViewName))
            {
                columns = viewModel.UnassignedColumns;
            }
            else if (Equals("AssignedListView", listViewName))
            {
                columns = viewModel.AssignedColumns;
            }
            else if (Equals("PatientListView", listViewName))
            {
                columns = patientColumns;
            }

            return columns;
        }

        private void SortListView(string sortBy, ListSortDirection listSortDirection, ListView listView)
        {
            if (string.IsNullOrEmpty(sortBy))
                return;

            // Sorting is applied to the default collection view of the items source, not to the
            // source itself.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(listView.ItemsSource);

            // Clearing first leaves a single sort key, the latest clicked column.
            dataView.SortDescriptions.Clear();
            SortDescription sortDescription = new SortDescription(sortBy, listSortDirection);
            dataView.SortDescriptions.Add(sortDescription);
            dataView.Refresh();
        }

        private void SearchTermChanged(object sender, DataTransferEventArgs e)
        {
            // After the search term changes, the view model reapplies the patient list's last sort
            // property and direction.
            if (SortingRequired())
            {
                viewModel.SortSearchedPatients(patientHeaderClickSortData.LastSortBy, patientHeaderClickSortData.LastSortDirection);
            }
        }

        private bool SortingRequired()
        {
            // Sorting is skipped for zero or one patient, or when no patient header has been
            // clicked yet.
            return viewModel.SearchedPatients.Count > 1 && patientHeaderClickSortData.LastHeaderClicked != null;
        }

        #endregion sorting

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            viewModel = DataContext as BatchTestBatteriesViewModel;
            if (viewModel == null)
                return;

            if (AssignedListGridView != null)
            {
                // Clearing before adding keeps the columns from being duplicated if Loaded fires
                // again.
                AssignedListGridView.Columns.Clear();
                foreach (var viewModelAssignedColumn in viewModel.AssignedColumns)
                {
                    var column = GetGridViewColumn(viewModelAssignedColumn);
                    AssignedListGridView.Columns.Add(column);
                }
            }

            if (UnassignedListGridView != null)
            {
                UnassignedListGridView.Columns.Clear();
                foreach (var viewModelUnassignedColumn in viewModel.UnassignedColumns)
                {
                    var column = GetGridViewColumn(viewModelUnassignedColumn);
                    UnassignedListGridView.Columns.Add(column);
                }
            }
        }

        private GridViewColumn GetGridViewColumn(BatchDataGridViewColumn column)
        {
            // The header style and template come from application resources; TryFindResource gives
            // null when a key is missing, and the cast then leaves the property null.
            var gridViewColumn = new GridViewColumn
            {
                Header = column.Header,
                Width = column.Width,
                HeaderContainerStyle = (Style)Application.Current.TryFindResource("BatchDataGridViewColumnHeaderStyle"),
                HeaderTemplate = (DataTemplate)Application.Current.TryFindResource("BatchDataGridViewColumnHeaderTemplate"),
            };

            // A cell template is only set when the column names one.
            if (!string.IsNullOrEmpty(column.TemplateName))
            {
                gridViewColumn.CellTemplate = (DataTemplate)Application.Current.TryFindResource(column.TemplateName);
            }

            return gridViewColumn;
        }


        /// <summary>
        /// Checks the starting element first, then each visual parent in turn. It returns null if
        /// no element of type T is found up to the root.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }

                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }


        private void UnassignedList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Telerik control has a known defect where unselect last selected item when pressing control key and mouse is on last selected item.
            if (IgnoreSelectionChange(e))
            {
                UndoSelectionChanged(e);
                return;
            }

            if (AcceptMouseTriggeredSelectionChanged()) //Case where last item selected and you release control key.
            {
                RedoSelectionChanged(e);
                return;
            }

            // On the normal path, the control's current selection is copied into the view model as
            // a list.
            viewModel.SelectedUnassignedTests = UnassignedListView.SelectedItems.Cast<BatchTestBatteryViewModel>().ToList();
        }

        private bool IgnoreSelectionChange(SelectionChangedEventArgs e)
        {
            // A change that only removes items and does not come from the mouse-up replay is
            // treated as one to undo.
            return e.RemovedItems.Count > 0 && e.AddedItems.Count == 0 && !mouseLeftButtonUpEvent;
        }

        private void UndoSelectionChanged(SelectionChangedEventArgs e)
        {
            // Stored so UnassignedList_MouseLeftButtonUp can replay this removal on the next left
            // button release.
            selectionChangedEventArgs = e;

            // Re-adding each item raises another SelectionChanged with added items, which takes
            // the normal path and refreshes the view model's selection.
            foreach (BatchTestBatteryViewModel viewModelSelectedTest in viewModel.SelectedUnassignedTests)
            {
                UnassignedListView.SelectedItems.Add(viewModelSelectedTest);
            }
        }

        private void RedoSelectionChanged(SelectionChangedEventArgs e)
        {
            // Applies the removal that was held back, then copies the resulting selection into the
            // view model.
            foreach (var removedItem in e.RemovedItems)
            {
                UnassignedListView.SelectedItems.Remove(removedItem);
            }

            viewModel.SelectedUnassignedTests = UnassignedListView.SelectedItems.Cast<BatchTestBatteryViewModel>().ToList();
        }

        private void UnassignedList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Does nothing unless a removal was held back by UndoSelectionChanged.
            if (selectionChangedEventArgs == null)
                return;

            mouseLeftButtonUpEvent = true;

            // The new arguments carry the same removed and added lists. With the flag set,
            // IgnoreSelectionChange returns false and the replay reaches RedoSelectionChanged.
            UnassignedList_OnSelectionChanged(sender, new SelectionChangedEventArgs(selectionChangedEventArgs.RoutedEvent, selectionChangedEventArgs.RemovedItems, selectionChangedEventArgs.AddedItems));

            // The pending change is cleared before the flag is reset, so a later release does not
            // replay it again.
            selectionChangedEventArgs = null;

            mouseLeftButtonUpEvent = false;
        }

        private bool AcceptMouseTriggeredSelectionChanged()
        {
            return mouseLeftButtonUpEvent;
        }
    }
}
