/*
 * Scrolls the chart list once so the view model's selected chart is visible, trying on load and on
 * every layout pass until a matching item is found.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex.Growth
{
    public partial class GrowthDataView : UserControl
    {
        /// <summary>
        /// Set once a match is scrolled into view and never reset, so a later selection change does
        /// not scroll again.
        /// </summary>
        private bool hasBeenScrolled;

        public GrowthDataView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            // Layout passes keep firing after Loaded, so charts that arrive later still get
            // matched.
            LayoutUpdated += OnLayoutUpdated;
        }

        private void OnLayoutUpdated(object sender, EventArgs eventArgs)
        {
            ScrollToSelected();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            ScrollToSelected();
        }

        private void ScrollToSelected()
        {
            if (hasBeenScrolled)
                return;

            var vm = DataContext as GrowthDataViewModel;
            // Design-time data is never scrolled.
            if (vm != null && vm.IsDesignTimeFromDataProvider)
                return;

            if (vm?.SelectedChart != null)
            {
                foreach (object item in ChartList.Items as IEnumerable)
                {
                    ReflexChartViewModel itemChartViewModel = item as ReflexChartViewModel;
                    // Equals lets the view model's own equality decide the match.
                    if (itemChartViewModel != null && Equals(itemChartViewModel, vm.SelectedChart))
                    {
                        ChartList.ScrollIntoView(item);
                        hasBeenScrolled = true;
                        break;
                    }
                }
            }
        }
    }
}
