using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.ARLT;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.Decay;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.Growth;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public partial class VariableGraphListViewModel : VariableGraphListBaseViewModel<VariableGraphViewModel>
    {
        #region Fields

        private readonly IReflexFamilyGraphConfiguration configuration;
        private readonly Session session;
        private readonly GraphMode graphMode;
        /// <summary>
        /// Subtracted from both the view width and the view height when the grid is sized.
        /// </summary>
        private const int DefaultInternalPadding = 25;
        private const int GraphAdjustment = 5;
        private const double ArltGraphAspectRatio = 1.682608695652174;
        /// <summary>
        /// 2.5 is exact as a float, so the f suffix does not change the double value.
        /// </summary>
        private const double ReflexGraphAspectRatio = 2.5f;
        private ReflexChartConfiguration reflexChartConfiguration;

        #endregion

        #region Constructor

        /// <summary>
        ///     Create an instance of a <see cref="VariableGraphListViewModel" />.
        /// </summary>
        /// <param name="configuration">The configuration used to list reflex graph configuration for the session.</param>
        /// <param name="dataProvider">
        ///     The <see cref="IDataProvider" /> used to retrieve data to pass to the
        ///     underlying <see cref="VariableGraphViewModel" />s.
        /// </param>
        /// <param name="graphMode">Indicates the Reflex graph mode.</param>
        /// <param name="size">The initial size of the overall grid, in which the individual graphs will be placed.</param>
        /// <param name="designMode">Indicates that the list is being created in design mode.</param>
        public VariableGraphListViewModel(IReflexFamilyGraphConfiguration configuration, IDataProvider dataProvider,
            GraphMode graphMode, Size size, bool designMode)
            : base(dataProvider)
        {
            this.configuration = configuration;
            // Unsubscribed in Dispose. Without that, the configuration would keep this list alive
            // and keep resizing it.
            this.configuration.PropertyChanged += ConfigurationPropertyChanged;
            reflexChartConfiguration = new ReflexChartConfiguration
            {
                Layout = configuration.Layout
            };
            propertyFactory = new PropertyFactory<VariableGraphListViewModel>(OnPropertyChangedEvent);               
            this.dataProvider = dataProvider;
            session = dataProvider.Session;
            IsDesignMode = designMode;
            this.graphMode = graphMode;
            CtorHelper(size);
        }

        /// <summary>
        /// Helper method for the VariableGraphListViewModel constructor
        /// </summary>
        /// <param name="size">The initial size of the overall grid, in which the individual graphs will be placed.</param>
        private void CtorHelper(Size size) 
        {
            // Both properties must exist before CreateGraphs or ResizeItems touch ViewModels or
            // SizedItems.
            propertyFactory.CreateProperty<List<VariableGraphViewModel>>(ViewModelsPropertyName,
                out viewModelsProperty, new List<VariableGraphViewModel>());
            propertyFactory.CreateProperty<ObservableCollection<VariableGraphViewModel>>(SizedItemsPropertyName,
                out sizedItemsProperty, new ObservableCollection<VariableGraphViewModel>());

            // LastRowCount starts equal to RowCount, so only size changes or a forced call trigger
            // a resize until the row count moves.
            RowCount = LastRowCount = configuration.GraphLayout.Rows;
            ColumnCount = configuration.GraphLayout.Columns;
            InternalPadding = DefaultInternalPadding;

            // Order matters: the view size must be known before graphs are created, and graphs
            // must exist before ResizeItems can place them. The forced resize bypasses the
            // small-change threshold for the first layout.
            InitializeGraphSize(size);
            CreateGraphs();
            ResizeItems(ViewWidth, ViewHeight, true);
        }

        #endregion


        #region Fields

        private readonly PropertyFactory<VariableGraphListViewModel> propertyFactory;
        private Property<List<VariableGraphViewModel>> viewModelsProperty;
        private Property<ObservableCollection<VariableGraphViewModel>> sizedItemsProperty;

        #endregion

        #region Properties

        /// <summary>
        ///     A list of <see cref="VariableGraphViewModel" />s that make up the collection of reflex graphs for the session.
        /// </summary>
        public override List<VariableGraphViewModel> ViewModels
        {
            get => viewModelsProperty.Value;
            protected set => viewModelsProperty.Value = value;
        }

        /// <summary>
        /// A list of <see cref="VariableGraphViewModel"/>s that is connected to the view so that each item can be resized.
        /// </summary>
        public override ObservableCollection<VariableGraphViewModel> SizedItems
        {
            get => sizedItemsProperty.Value;
            protected set => sizedItemsProperty.Value = value;
        }

        /// <summary>
        /// Unlike ViewModels and SizedItems, these auto-properties raise no change notification
        /// through propertyFactory.
        /// </summary>
        public ReflexChartViewModel SelectedChart { get; set; }

        public ReflexPolarityOption ReflexPolarityDisplayOption { get; set; }

        #endregion

        #region EventHandlers

        private void ConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other configuration properties are ignored. Only a layout change re-sizes the grid.
            if (e.PropertyName == ReflexGraphConfiguration.GraphLayoutPropertyName)
            {
                OnGraphLayoutChanged();
            }
        }

        private void OnGraphLayoutChanged()
        {
            // Only the visible count changes here. No graphs are created, so a layout larger than
            // the view models built at construction shows just those that exist. LastRowCount is
            // left unchanged.
            ColumnCount = configuration.GraphLayout.Columns;
            RowCount = configuration.GraphLayout.Rows;
            var numberGraphs = configuration.GraphLayout.GraphCount;
            UpdateSizedItems(GetGraphSize(), numberGraphs, true);
        }

        #endregion


        #region Methods

        /// <summary>
        ///     Determines the current size that each graph should be.
        ///     This finds a size that preserves the <see cref="VariableGraphListBaseViewModel{T}.GraphHeightWidthRatio" /> but fits into the overall grid size as best as
        ///     possible.
        /// </summary>
        /// <returns>The size of each individual graph within the List.</returns>
        protected override Size GetGraphSize()
        {
            // First calculate the size of each individual graph so that all of them fit within the grid of
            // graph size.
            // We must subtract any internal list padding (usually a value of 25) from the given view width and the view height adjusted by the padding
            // height and divide the result by the number of columns and rows, respectively, present. This yields a preliminary bounding rectangle in which 
            // any individual graph must fit. The individual graph must then have its own height and width calculated based off
            // of one of these bounding rectangle's dimensions.

            var gridHeight = ViewHeight - (InternalPadding + GetHeaderPadding());
            // Example: a 1025 wide view with 25 padding and 2 columns gives 1000 / 2 = 500 per
            // graph before the aspect fit.
            var gridWidth = ViewWidth - InternalPadding;

            // GraphAdjustment is taken off each row's height, and only the height, so the graphs
            // in a column are spaced slightly apart.
            var minimumGraphBoundingBoxHeight = gridHeight / RowCount - GraphAdjustment;
            var minimumGraphBoundingBoxWidth = gridWidth / ColumnCount;

            // When the view is smaller than its padding, the box falls back to a small positive
            // size scaled by the initial height-to-width ratio, so the aspect fit below never
            // works from a negative dimension.
            if (minimumGraphBoundingBoxHeight < 0)
            {
                minimumGraphBoundingBoxHeight = 1 * GraphHeightWidthRatio;
            }

            if (minimumGraphBoundingBoxWidth < 0)
            {
                minimumGraphBoundingBoxWidth = 2 * GraphHeightWidthRatio;
            }

            var graphAspectRatio = GetGraphAspectRatio();
            
            // Keeps whichever side limits the fit. Example: a 500 x 297.5 box at ratio 2.5 gives
            // 500 / 2.5 = 200 < 297.5, so the graph is 500 x 200. A 500 x 150 box gives 200 > 150,
            // so the graph is 150 * 2.5 = 375 x 150.
            if (minimumGraphBoundingBoxWidth / graphAspectRatio < minimumGraphBoundingBoxHeight)
            {
                /*  The height of the bounding rectangle is reduced to match the width.
                 */
                minimumGraphBoundingBoxHeight = minimumGraphBoundingBoxWidth / graphAspectRatio;
            }
            else
            {
                /*  The width of the bounding rectangle is reduced to match the height.
                 */
                minimumGraphBoundingBoxWidth = minimumGraphBoundingBoxHeight * graphAspectRatio;
            }

            return new Size
            {
                Width = minimumGraphBoundingBoxWidth,
                Height = minimumGraphBoundingBoxHeight
            };
        }

        /// <summary>
        /// Returns the aspect ratio (width/height) based on the <see cref="GraphMode" />.
        ///     ARLT graphs use an aspect ratio of 1.6826 and all other graph modes (Growth, Decay) use an aspect ratio of 2.5.
        /// </summary>
        /// <returns>The graph aspect ratio to use.</returns>
        private double GetGraphAspectRatio()
        {
            if (graphMode.Equals(GraphMode.Arlt))
            {
                return ArltGraphAspectRatio;
            }

            return ReflexGraphAspectRatio;
        }

        /// <summary>
        ///     Adjust the size of each graph when the overall dimensions of the container change. This will result in each
        ///     individual graph
        ///     changing its height and width, as appropriate.
        /// </summary>
        protected override void ResizeItems(double width, double height, bool forceToResize = false)
        {
            // Small resizes are ignored unless forced or the row count changed. The int cast
            // truncates, so a change of 4.9 counts as 4 against Adjustment. The new size is still
            // stored. With no view models there is nothing to size.
            if (!ViewModels.Any() ||
                (!forceToResize && RowCount == LastRowCount && Math.Abs((int) (height - ViewHeight)) < Adjustment &&
                 Math.Abs((int) (width - ViewWidth)) < Adjustment)
            )
            {
                ViewHeight = height;
                ViewWidth = width;
                return;
            }

            // GetGraphSize reads ViewWidth and ViewHeight, so they must be set before it is
            // called.
            ViewHeight = height;
            ViewWidth = width;

            var numberGraphsToShow = configuration.GraphLayout.GraphCount;
            UpdateSizedItems(GetGraphSize(), numberGraphsToShow, true);
        }

        /// <summary>
        ///     Adjusts the current <see cref="VariableGraphListViewModel.ViewModels" /> list so that the correct amount of graphs
        ///     are displayed.
        ///     This method should always be called whenever the <see cref="VariableGraphListBaseViewModel{T}.RowCount" /> and/or
        ///     the <see cref="VariableGraphListBaseViewModel{T}.ColumnCount" /> may change.
        /// </summary>
        /// <param name="size">A <see cref="Size" /> used to update the dimensions of each graph.</param>
        /// <param name="graphCount">The amount of graphs to display.</param>
        /// <param name="forceResize">
        ///     Whether or not to calculate a new set of graphs based on the provided parameters even if these
        ///     graphs are already present.
        /// </param>
        private void UpdateSizedItems(Size size, int graphCount, bool forceResize = false)
        {
            if (IsDesignMode)
            {
                var firstVm = ViewModels.FirstOrDefault();
                if (firstVm == null)
                {
                    return;
                }

                firstVm.GraphHeight = size.Height;
                firstVm.GraphWidth = size.Width;

                if (graphCount == SizedItems.Count && !forceResize)
                {
                    return;
                }

                // Design mode shows one view model instance repeated graphCount times, so sizing
                // that one instance sizes every visible cell.
                if (graphCount > SizedItems.Count)
                {
                    while (graphCount - SizedItems.Count > 0)
                    {
                        SizedItems.Add(firstVm);
                    }
                }
                else
                {
                    while (SizedItems.Count - graphCount > 0)
                    {
                        // Removing at index graphCount trims the tail one item at a time until the
                        // count matches.
                        SizedItems.RemoveAt(graphCount);
                    }
                }

                return;
            }


            // Every view model is resized, shown or not, so a hidden graph already has the current
            // size when a layout change shows it again.
            for (var i = 0; i < ViewModels.Count; i++)
            {
                var vm = ViewModels[i];
                vm.GraphHeight = size.Height;
                vm.GraphWidth = size.Width;

                // Only indices below graphCount are shown. Shrinking removes a tail and growing
                // appends in index order, so SizedItems stays a prefix of ViewModels in the same
                // order, as long as nothing else edits it. SizedItems can never hold more than
                // ViewModels.Count items, whatever graphCount asks for.
                if (i >= graphCount && SizedItems.Contains(vm))
                {
                    SizedItems.Remove(vm);
                }
                else if (i < graphCount && !SizedItems.Contains(vm))
                {
                    SizedItems.Add(vm);
                }
            }
        }

        /// <summary>
        ///     Sets the initial height and width of the variable graph.
        /// </summary>
        /// <param name="size">The initial dimensions to use.</param>
        protected override void InitializeGraphSize(Size size)
        {
            ViewWidth = size.Width;
            ViewHeight = size.Height;
            // This is height over width, the inverse of the width/height aspect ratios above. A
            // zero width gives infinity, or NaN when both sides are zero, because double division
            // does not throw.
            GraphHeightWidthRatio = ViewHeight / ViewWidth;
        }

        /// <summary>
        ///     Creates new instances of <see cref="VariableGraphViewModel" /> and ensures that the UI updates accordingly.
        /// </summary>
        protected override void CreateGraphs()
        {
            // Cleared first, so repeated calls replace the graphs rather than adding to them. A
            // null session or a mode other than the three below leaves the list empty, and
            // ResizeItems then shows nothing.
            ViewModels.Clear();

            if (session == null)
            {
                return;
            }

            if (graphMode.Equals(GraphMode.Arlt))
            {
                CreateArltGraphs();
            }
            else if (graphMode.Equals(GraphMode.Growth))
            {
                CreateGrowthGraphs();
            }
            else if (graphMode.Equals(GraphMode.Decay))
            {
                CreateDecayGraphs();
            }
        }

        /// <summary>
        /// Adds instances of <see cref="VariableGraphViewModel"/> that have no matching data for the
        /// session.
        /// </summary>
        /// <remarks>
        /// Creates the amount of ARLT graphs based off of the <see cref="ReflexGraphConfiguration"/>.
        /// </remarks>
        private void AddNoMatchingArltRecordsViewModels()
        {
            // One placeholder per grid cell, so a 2 x 3 layout adds 6. The count is fixed at
            // creation, not on later layout changes.
            for (var row = 0; row < configuration.GraphLayout.Rows; row++)
            {
                for (var column = 0; column < configuration.GraphLayout.Columns; column++)
                {
                    // Each ARLT placeholder gets its own ArltConfiguration carrying only the
                    // current Layout, while the growth placeholders share the list's configuration
                    // and data provider.
                    var arltDataViewModel = new ArltDataViewModel(new ArltConfiguration
                    {

                        Layout = configuration.Layout
                    }, true);
                    // Marked as having no data before being added, so it never appears as an empty
                    // real graph.
                    arltDataViewModel.UpdateNoMatchingData();
                    ViewModels.Add(arltDataViewModel);
                }
            }
        }

        /// <summary>
        /// Adds instances of  <see cref="VariableGraphViewModel"/> that have no matching data for the
        /// session.
        /// </summary>
        /// <remarks>
        /// Creates the amount of Growth graphs based off of the <see cref="ReflexGraphConfiguration"/>.
        /// </remarks>
        private void AddNoMatchingGrowthRecordsViewModels()
        {
            for (var row = 0; row < configuration.GraphLayout.Rows; row++)
            {
                for (var column = 0; column < configuration.GraphLayout.Columns; column++)
                {
                    var growthDataViewModel = new GrowthDataViewModel(configuration, dataProvider, false);
                    growthDataViewModel.UpdateNoMatchingData();
                    ViewModels.Add(growthDataViewModel);
                }
            }
        }

        /// <summary>
        /// Adds instances of <see cref="VariableGraphViewModel"/> that have no matching data for the
        /// session.
        /// </summary>
        /// <remarks>
        /// Creates the amount of decay graphs based off of the <see cref="ReflexGraphConfiguration"/>.
        /// </remarks>
        private void AddNoMatchingDecayRecordsViewModels()
        {
            for (var row = 0; row < configuration.GraphLayout.Rows; row++)
            {
                for (var column = 0; column < configuration.GraphLayout.Columns; column++)
                {
                    var decayDataViewModel = new DecayDataViewModel(null, false);
                    decayDataViewModel.UpdateNoMatchingData();
                    ViewModels.Add(decayDataViewModel);
                }
            }
        }


        /// <summary>
        /// Sorts collection of Stimulus by their comparison order
        /// </summary>
        /// <param name="infoA">object to sort</param>
        /// <param name="infoB">object to compare to</param>
        /// <returns></returns>
        private static int ActivatorSort(Stimulus infoA, Stimulus infoB)
        {
            return infoA.CompareTo(infoB);
        }
        /// <summary>
        /// Sorts collection by the activator order
        /// </summary>
        /// <param name="infoA">object to sort</param>
        /// <param name="infoB">object to compare to</param>
        /// <returns></returns>
        private static int ReflexTympanometrySort(ReflexTympanometry infoA, ReflexTympanometry infoB)
        {
            // Orders records by their Activator stimulus using Stimulus.CompareTo, and matches the
            // Comparison<T> shape used by List.Sort.
            return ActivatorSort(infoA.Activator, infoB.Activator);
        }

        /// <summary>
        /// Get the Name of the property
        /// </summary>       
        private static string GetPropertyName(Expression<Func<VariableGraphListViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// Instance of <see cref="Logger"/>.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Static Properties

        /// <summary>
        /// Name for the <see cref="ViewModels"/> that can be used for callback registration.
        /// </summary>
        public static readonly string ViewModelsPropertyName = GetPropertyName(x => x.ViewModels);
 
        /// <summary>
        /// Name for the <see cref="SizedItems"/> that can be used for callback registration.
        /// </summary>
        public static readonly string SizedItemsPropertyName = GetPropertyName(x => x.SizedItems);
        #endregion


        public override void Dispose()
        {
            // Unsubscribed first, so a configuration change during teardown cannot resize graphs
            // that are being disposed.
            configuration.PropertyChanged -= ConfigurationPropertyChanged;

            foreach (var viewModel in ViewModels)
            {
                // Each known type is disposed through its own static type, so a Dispose declared
                // on that type is the one that runs, not only the base version.
                var growthVm = viewModel as GrowthDataViewModel;
                var decayVm = viewModel as DecayDataViewModel;
                var arltVm = viewModel as ArltDataViewModel;

                if (growthVm != null)
                {
                    growthVm.Dispose();
                    continue;
                }

                if (decayVm != null)
                {
                    decayVm.Dispose();
                    continue;
                }

                if (arltVm !=null)
                {
                    arltVm.Dispose();
                    continue;
                }

                viewModel.Dispose();

            }
            ViewModels.Clear();

            // SizedItems holds the same instances as ViewModels, and in design mode one instance
            // many times. Dispose therefore reaches some objects again, and each Dispose must
            // tolerate repeat calls.
            foreach (var sizedItem in SizedItems)
            {
                var growthVm = sizedItem as GrowthDataViewModel;
                var decayVm = sizedItem as DecayDataViewModel;
                var arltVm = sizedItem as ArltDataViewModel;

                if (growthVm != null)
                {
                    growthVm.Dispose();
                    continue;
                }

                if (decayVm != null)
                {
                    decayVm.Dispose();
                    continue;
                }

                if (arltVm != null)
                {
                    arltVm.Dispose();
                    continue;
                }

                sizedItem.Dispose();

            }
            SizedItems.Clear();

            // In design time the configuration is left undisposed. The list still unsubscribes
            // from it above.
            if (!dataProvider.IsDesignTime)
            {
                configuration?.Dispose();
            }
            propertyFactory.Dispose();
            // Base disposal comes last, after the collections it exposes are emptied.
            base.Dispose();
        }
    }
}
