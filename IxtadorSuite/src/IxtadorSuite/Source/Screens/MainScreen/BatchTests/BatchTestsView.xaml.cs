/*
 * Code-behind for a WPF view with three ListViews: patients, unassigned tests and assigned tests.
 * Telerik drag and drop lets selected unassigned tests be dragged onto a patient row. Drag start
 * builds a payload holding the dragged item and a DropIndicationDetails; drag-over records the
 * patient under the pointer in the view model; drop asks the view model to assign the tests.
 * Column header clicks sort a list through its default collection view, and a per-list
 * HeaderClickSortData remembers the last header and direction so that repeated clicks toggle the
 * direction and the arrow moves. The view model is taken from DataContext only on Loaded, so the
 * handlers that use it depend on that having happened.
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
using System.Windows.Media;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Source.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;

namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests
{
    public partial class BatchTestsView
    {
        /// <summary>
        /// Header template given to the previously sorted column, so that its arrow disappears and
        /// it falls back to default header rendering.
        /// </summary>
        private const DataTemplate NoArrow = null;

        /// <summary>
        /// Patient column definitions kept by the view rather than the view model. GetSortBy uses
        /// them to map a clicked header's text back to a property name, so the headers are matched
        /// on their localized resource text.
        /// </summary>
        private readonly ObservableCollection<BatchDataGridViewColumn> patientColumns = new ObservableCollection<BatchDataGridViewColumn>
        {
            new BatchDataGridViewColumn { Header = Properties.Resources.LastNamePhrase, BindingFieldName = nameof(PatientBatchTestsViewModel.LastName)},
            new BatchDataGridViewColumn { Header = Properties.Resources.FirstNamePhrase, BindingFieldName = nameof(PatientBatchTestsViewModel.FirstName)},
            new BatchDataGridViewColumn { Header = Properties.Resources.BirthDateLabelPhrase, BindingFieldName = nameof(PatientBatchTestsViewModel.Birthdate)},
            new BatchDataGridViewColumn { Header = Properties.Resources.PatientIdPhrase, BindingFieldName = nameof(PatientBatchTestsViewModel.Id)}
        };

        /// <summary>
        /// Assigned in OnLoaded. It stays null until then, or for good if DataContext is not a
        /// BatchTestsViewModel, and the handlers dereference it without checking.
        /// </summary>
        private BatchTestsViewModel viewModel;

        /// <summary>
        /// One sort state per list, so sorting one list never flips the direction or clears the
        /// arrow of another.
        /// </summary>
        private readonly HeaderClickSortData patientHeaderClickSortData;
        private readonly HeaderClickSortData unassignedtestsHeaderClickSortData;
        private readonly HeaderClickSortData assignedtestsHeaderClickSortData;
        /// <summary>
        /// Points at one of the three states above. Each header click assigns it first, because
        /// GetListSortDirection and SetColumnsArrow read it.
        /// </summary>
        private HeaderClickSortData currentHeaderClickSortData;

        /// <summary>
        /// True only while UnassignedList_MouseLeftButtonUp replays a reverted deselection, which
        /// lets that deselection through.
        /// </summary>
        private bool mouseLeftButtonUpEvent;
        /// <summary>
        /// The removal-only selection change that was reverted, kept so it can be replayed on left
        /// button release; null when nothing is pending.
        /// </summary>
        private SelectionChangedEventArgs selectionChangedEventArgs;

        public BatchTestsView()
        {
            InitializeComponent();
            // DataContext is read here rather than in the constructor, when the binding is in
            // place.
            Loaded += OnLoaded;

            // Passing true also receives events already marked handled, so a drag still starts
            // after the ListView has handled the mouse press for selection.
            DragDropManager.AddDragInitializeHandler(UnassignedListView, UnassignedListViewOnDragInitialize, true);
            DragDropManager.AddGiveFeedbackHandler(UnassignedListView, UnassignedListViewOnGiveFeedback);
            DragDropManager.AddDragDropCompletedHandler(UnassignedListView, UnassignedListViewOnDragCompleted);

            // Also registered for handled events so that patient rows can accept the drop.
            DragDropManager.AddDragOverHandler(PatientListView, PatientListItemOnDragOver, true);
            DragDropManager.AddDropHandler(PatientListView, PatientListOnDrop, true);

            patientHeaderClickSortData = new HeaderClickSortData();
            unassignedtestsHeaderClickSortData = new HeaderClickSortData();
            assignedtestsHeaderClickSortData = new HeaderClickSortData();
        }

        private void UnassignedListViewOnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            if (!Equals(sender, UnassignedListView))
            {
                return;
            }

            var source = e.OriginalSource as ListView;
            if (source == null)
            {
                return;
            }

            bool IsHeaderClicked(GridViewColumnHeader header) => header.IsMouseOver;

            // A press on a column header must sort, not start a drag.
            if (source.ChildrenOfType<GridViewColumnHeader>().ToList().Any(IsHeaderClicked))
            {
                return;
            }

            bool IsScrollBarClicked(ScrollBar scrollBar) => scrollBar.IsMouseOver;

            // Dragging the scrollbar thumb must scroll, not start a drag.
            if (source.ChildrenOfType<ScrollBar>().ToList().Any(IsScrollBarClicked))
            {
                return;
            }

            var item = ((FrameworkElement) e.OriginalSource).DataContext;
            // The count of selected tests travels with the drag, so all of them are dropped
            // together; a count above 1 switches the drag visual to its multiple-items look.
            var dropIndicationDetails = new DropIndicationDetails { DropCount = viewModel.SelectedUnassignedTests.Count };

            // With no converter, the payload holds the raw objects under string keys that
            // PatientListItemOnDragOver reads back by the same names.
            IDragPayload payload = DragDropPayloadManager.GeneratePayload(dataConverter: null);
            payload.SetData("DraggedItem", item);
            payload.SetData("DropDetails", dropIndicationDetails);

            e.Data = payload;

            e.DragVisual = new DragVisual
            {
                Content = dropIndicationDetails.Message,
                IsDraggingMultipleItems = dropIndicationDetails.DropCount > 1,
                ContentTemplate = Resources["DraggedItemTemplate"] as DataTemplate
            };

            // Offsetting by the start point keeps the visual where the drag began instead of
            // jumping under the cursor.
            e.DragVisualOffset = e.RelativeStartPoint;

            e.AllowedEffects = DragDropEffects.All;

            e.Handled = true;
        }

        private void UnassignedListViewOnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            // Shows the arrow cursor whatever drop effect is reported.
            e.SetCursor(Cursors.Arrow);
            e.Handled = true;
        }

        private void UnassignedListViewOnDragCompleted(object sender, DragDropCompletedEventArgs e)
        {
            if (!Equals(sender, UnassignedListGridView))
            {
                return;
            }

            e.Handled = true;
        }

        private void PatientListItemOnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Cleared first, so that any early return below leaves no target patient and
            // PatientListOnDrop then ignores the drop.
            viewModel.CurrentDraggedOverPatient = null;

            var target = e.OriginalSource as ListViewItem;
            if (target == null)
            {
                // The pointer is usually over a child element of the row, so the visual tree is
                // walked up to the containing ListViewItem.
                target = FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);

                if (target == null)
                {
                    return;
                }
            }

            var listView = sender as ListView;
            if (listView == null)
            {
                return;
            }

            var dropIndicationDetails = DragDropPayloadManager.GetDataFromObject(e.Data, "DropDetails") as DropIndicationDetails;
            var patientBatchTestsViewModel = target.DataContext as PatientBatchTestsViewModel;

            if (dropIndicationDetails == null || patientBatchTestsViewModel == null)
            {
                return;
            }

            // The hovered patient also becomes the selected patient in the view model.
            viewModel.CurrentDraggedOverPatient = viewModel.SelectedPatient = patientBatchTestsViewModel;
            dropIndicationDetails.CurrentDraggedOverItem = patientBatchTestsViewModel;

            // The dragged item comes from the unassigned list, so its index here is usually -1.
            // Example: dropped 3 in 10 rows, dragged -1, so dropped becomes 2, and the index is 2
            // for Before and 3 for After.
            var dropped = listView.Items.IndexOf(patientBatchTestsViewModel);
            var dragged = listView.Items.IndexOf(DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedItem"));

            // On the last row with After, the index is kept unchanged: 5 rows, dropped 4, so
            // DropIndex is 4.
            if (dropped >= listView.Items.Count - 1 && dropIndicationDetails.CurrentDropPosition == DropPosition.After)
            {
                dropIndicationDetails.DropIndex = dropped;
                return;
            }
            dropped = dragged > dropped ? dropped : dropped - 1;

            dropIndicationDetails.DropIndex = dropIndicationDetails.CurrentDropPosition == DropPosition.Before ? dropped : dropped + 1;
        }

        private void PatientListOnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            bool eventIsFromListView = Equals(sender, PatientListView);
            // A drop is only acted on when at least one unassigned test is selected and drag-over
            // found a patient.
            var batchTestViewModel = UnassignedListView.SelectedItem as BatchTestViewModel;
            if (!eventIsFromListView || viewModel.CurrentDraggedOverPatient == null || batchTestViewModel == null)
            {
                return;
            }

            // The view model works from state it already holds: CurrentDraggedOverPatient and
            // SelectedUnassignedTests.
            viewModel.DropTestsToPatient();
            e.Handled = true;
        }

        private void GridViewColumnHeaderOnClick(object sender, RoutedEventArgs e)
        {
            // OriginalSource may be something other than a header, such as a click inside a row.
            // The cast then yields null, which HandleHeaderClicked rejects.
            var headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (!HandleHeaderClicked(headerClicked))
            {
                return;
            }

            var listView = sender as ListView;
            // Must come before the direction and arrow steps, which read
            // currentHeaderClickSortData.
            currentHeaderClickSortData = GetCurrentHeaderClickSortData(listView?.Name);

            // An unknown header yields an empty sort key. SortListView then does nothing, but the
            // arrow and the stored state are still updated.
            var sortBy = GetSortBy(headerClicked?.Column.Header.ToString(), listView);

            var listSortDirection = GetListSortDirection(headerClicked);

            SortListView(sortBy, listSortDirection, listView);

            SetColumnsArrow(headerClicked, listSortDirection);

            // Recorded only after SetColumnsArrow, which compares against the previous header to
            // clear its arrow.
            currentHeaderClickSortData.LastHeaderClicked = headerClicked;
            currentHeaderClickSortData.LastSortBy = sortBy;
            currentHeaderClickSortData.LastSortDirection = listSortDirection;
        }

        private bool HandleHeaderClicked(GridViewColumnHeader headerClicked)
        {
            // The padding header is the filler area to the right of the last column, so it has no
            // column to sort.
            return headerClicked != null
                   && headerClicked.Role != GridViewColumnHeaderRole.Padding
                   && ValidSortHeader(headerClicked);
        }

        private bool ValidSortHeader(GridViewColumnHeader headerClicked)
        {
            var headerName = headerClicked.Column.Header.ToString();

            // These action columns are excluded by their literal header text.
            return !Equals(headerName, "Delete")
            && !Equals(headerName, "Unassign");
        }

        private HeaderClickSortData GetCurrentHeaderClickSortData(string listViewName)
        {
            // For an unrecognised list name, a throwaway instance is returned, so no sort state
            // survives between clicks.
            var currentHeaderClickSortData = new HeaderClickSortData();

            if (Equals("UnassignedListView", listViewName))
            {
                currentHeaderClickSortData = unassignedtestsHeaderClickSortData;
            }
            else if (Equals("AssignedListView", listViewName))
            {
                currentHeaderClickSortData = assignedtestsHeaderClickSortData;
            }
            else if (Equals("PatientListView", listViewName))
            {
                currentHeaderClickSortData = patientHeaderClickSortData;
            }

            return currentHeaderClickSortData;
        }

        private void SetColumnsArrow(GridViewColumnHeader headerClicked, ListSortDirection listSortDirection)
        {
            headerClicked.Column.HeaderTemplate = listSortDirection == ListSortDirection.Ascending ? Resources["HeaderTemplateArrowUp"] as DataTemplate : Resources["HeaderTemplateArrowDown"] as DataTemplate;

            // Clears the arrow from the previously sorted column of the same list when a different
            // header is clicked.
            if (currentHeaderClickSortData.LastHeaderClicked != null && !Equals(currentHeaderClickSortData.LastHeaderClicked, headerClicked))
            {
                currentHeaderClickSortData.LastHeaderClicked.Column.HeaderTemplate = NoArrow;
            }
        }

        private ListSortDirection GetListSortDirection(GridViewColumnHeader headerClicked)
        {
            // Example: the first click on Last name gives Ascending, a second click gives
            // Descending, and a click on First name then gives Ascending again.
            return !Equals(headerClicked, currentHeaderClickSortData.LastHeaderClicked)
                ? ListSortDirection.Ascending
                : (currentHeaderClickSortData.LastSortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending);
        }

        private string GetSortBy(string header, ListView listView)
        {
            // Relies on the ListView names matching the strings checked in GetColumns.
            foreach (var column in GetColumns(listView.Name))
            {
                if (Equals(column.Header, header))
                {
                    return column.BindingFieldName;
                }
            }

            return string.Empty;
        }

        private ObservableCollection<BatchDataGridViewColumn> GetColumns(string listViewName)
        {
            // An unrecognised name returns an empty collection, so GetSortBy returns an empty key.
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
            {
                return;
            }

            // The default view is shared by every binding to the same source collection, so the
            // sort applies to all of them.
            var dataView = CollectionViewSource.GetDefaultView(listView.ItemsSource);

            // Cleared so that only one sort key is active at a time.
            dataView.SortDescriptions.Clear();
            var sortDescription = new SortDescription(sortBy, listSortDirection);
            dataView.SortDescriptions.Add(sortDescription);

            dataView.Refresh();
        }

        private void SearchTermChanged(object sender, DataTransferEventArgs e)
        {
            // Reapplies the last patient header sort through the view model after the search term
            // changes.
            if (SortingRequired())
            {
                viewModel.SortSearchedPatients(patientHeaderClickSortData.LastSortBy, patientHeaderClickSortData.LastSortDirection);
            }
        }

        private bool SortingRequired()
        {
            // No sorting with zero or one result, or before any patient header has been clicked.
            return viewModel.SearchedPatients.Count > 1 && patientHeaderClickSortData.LastHeaderClicked != null;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            viewModel = DataContext as BatchTestsViewModel;

            if (viewModel == null)
            {
                return;
            }

            if (AssignedListGridView != null)
            {
                // Columns are cleared before being added so that a repeated Loaded event does not
                // duplicate them.
                AssignedListGridView.Columns.Clear();
                foreach (var column in viewModel.AssignedColumns)
                {
                    var gridViewColumn = GetGridViewColumn(column);
                    AssignedListGridView.Columns.Add(gridViewColumn);
                }
            }

            if (UnassignedListGridView != null)
            {
                UnassignedListGridView.Columns.Clear();
                foreach (var column in viewModel.UnassignedColumns)
                {
                    var gridViewColumn = GetGridViewColumn(column);
                    UnassignedListGridView.Columns.Add(gridViewColumn);
                }
            }
        }

        private GridViewColumn GetGridViewColumn(BatchDataGridViewColumn column)
        {
            // TryFindResource returns null for a missing key, which leaves the style or template
            // unset.
            var gridViewColumn = new GridViewColumn
            {
                Header = column.Header,
                Width = column.Width,
                HeaderContainerStyle = (Style)Application.Current.TryFindResource("BatchDataGridViewColumnHeaderStyle"),
                HeaderTemplate = (DataTemplate)Application.Current.TryFindResource("BatchDataGridViewColumnHeaderTemplate")
            };

            // Without a template name, the column keeps its default cell display.
            if (!string.IsNullOrEmpty(column.TemplateName))
            {
                gridViewColumn.CellTemplate = (DataTemplate)Application.Current.TryFindResource(column.TemplateName);
            }

            return gridViewColumn;
        }

        /// <summary>
        /// Checks the starting element itself first and returns null on reaching the root.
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
            } while (current != null);

            return null;
        }

        private void UnassignedList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A removal-only change that was not triggered by a left button release is reverted
            // and saved for replay.
            if (IgnoreSelectionChange(e))
            {
                UndoSelectionChanged(e);
                return;
            }

            // During the replay, the saved removal is applied for real.
            if (AcceptMouseTriggeredSelectionChanged())
            {
                RedoSelectionChanged(e);
                return;
            }

            // Otherwise the list's current selection is mirrored into the view model.
            viewModel.SelectedUnassignedTests = UnassignedListView.SelectedItems.Cast<BatchTestViewModel>().ToList();
        }

        private bool IgnoreSelectionChange(SelectionChangedEventArgs e)
        {
            return e.RemovedItems.Count > 0 && e.AddedItems.Count == 0 && !mouseLeftButtonUpEvent;
        }

        private void UndoSelectionChanged(SelectionChangedEventArgs e)
        {
            // Adding the items back raises SelectionChanged again with added items only, so that
            // call reaches the view model update at the end of UnassignedList_OnSelectionChanged.
            selectionChangedEventArgs = e;

            // Revert back to the previously selected items, 
            // since this is the default behaviour we need to avoid
            foreach (var item in viewModel.SelectedUnassignedTests)
            {
                UnassignedListView.SelectedItems.Add(item);
            }
        }

        private void RedoSelectionChanged(SelectionChangedEventArgs e)
        {
            // Remove item that was previously removed by removing the mouse button flag
            foreach (var item in e.RemovedItems)
            {
                // Each removal raises a nested SelectionChanged while the flag is still true. It
                // takes the same replay path, and removing an already removed item changes
                // nothing.
                UnassignedListView.SelectedItems.Remove(item);
            }
            viewModel.SelectedUnassignedTests = UnassignedListView.SelectedItems.Cast<BatchTestViewModel>().ToList();
        }

        private void UnassignedList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Nothing was reverted, so there is nothing to replay.
            if (selectionChangedEventArgs == null)
            {
                return;
            }

            // Set mouse button flag to true
            mouseLeftButtonUpEvent = true;

            // Raise the selected changed event manually, this is because the selected changed is called before this event
            UnassignedList_OnSelectionChanged(sender, new SelectionChangedEventArgs(selectionChangedEventArgs.RoutedEvent, selectionChangedEventArgs.RemovedItems, selectionChangedEventArgs.AddedItems));
            // Cleared so that a later release does not replay the same change again.
            selectionChangedEventArgs = null;

            // Remove mouse button flag
            mouseLeftButtonUpEvent = false;
        }

        private bool AcceptMouseTriggeredSelectionChanged()
        {
            return mouseLeftButtonUpEvent;
        }
    }
}
