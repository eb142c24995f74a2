/*
 * Builds and sizes a grid of OAE graph view models from the session's marked OAE screener tests,
 * filtered by the configured ear except in design mode. Construction reads rows and columns from
 * the configuration's GraphLayout, records the starting view size, creates every graph view model
 * into ViewModels, then puts those with index below GraphCount into SizedItems at a computed
 * per-graph size. Configuration changes re-run the layout or the ear refresh, and resize calls
 * recompute sizes only after a change of at least Adjustment or when forced. When no test matches,
 * placeholder DP tests fill the grid; their configurations and tests are owned here and released
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorOAEScreener;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using static ValbeLia.IxtadorOAEScreener.Protocol;
using ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    public class OaeVariableGraphListViewModel : VariableGraphListBaseViewModel<OaeGraphViewModel>
    {
        #region Member Variables

        private readonly OaeGraphConfiguration configuration;

        private List<OaeGraphConfiguration> oaeGraphConfigurationList;

        private List<DpTest> dpTestList;

        private const int DefaultInternalPadding = 10;

        private const int DefaultAdjustment = 10;
        #endregion

        #region Constructors

        public OaeVariableGraphListViewModel(OaeGraphConfiguration configuration, IDataProvider dataProvider, Size size, bool designMode)
            : base(dataProvider)
        {
            this.configuration = configuration;
            // Dispose removes this handler again before the configuration may itself be disposed.
            this.configuration.PropertyChanged += ConfigurationPropertyChanged;
            this.dataProvider = dataProvider;
            IsDesignMode = designMode;

            CtorHelper(size);
        }

        /// <summary>
        /// Order matters: the lists must exist before CreateGraphs adds to them, and
        /// InitializeGraphSize must set ViewWidth and ViewHeight before OnGraphLayoutChanged
        /// computes graph sizes from them.
        /// </summary>
        private void CtorHelper(Size size)
        {
            oaeGraphConfigurationList = new List<OaeGraphConfiguration>();
            dpTestList = new List<DpTest>();
            ViewModels = new List<OaeGraphViewModel>();
            SizedItems = new ObservableCollection<OaeGraphViewModel>();

            RowCount = LastRowCount = configuration.GraphLayout.Rows;
            ColumnCount = configuration.GraphLayout.Columns;
            // Pixel threshold that ResizeItems uses to ignore small changes in the view size.
            Adjustment = DefaultAdjustment;
            InternalPadding = DefaultInternalPadding;
            
            InitializeGraphSize(size);
            CreateGraphs();
            OnGraphLayoutChanged();
        }

        #endregion

        #region VariableGraphListViewModel Implementation

        public override List<OaeGraphViewModel> ViewModels { get; protected set; }

        public override ObservableCollection<OaeGraphViewModel> SizedItems { get; protected set; }

        /// <summary>
        /// Reads always recompute the ratio from the current graph options and session test, so a
        /// value written through the setter is stored on the base but not returned here.
        /// </summary>
        protected override double GraphHeightWidthRatio 
        {
            get
            {
                return GetGraphHeghtWidthRatio();
            }

            set
            {
                base.GraphHeightWidthRatio = value;
            }
        }
        
        /// <summary>
        /// A GraphLayout change relays out the grid; a Layout change goes to OnEarChanged, which
        /// only acts in design mode.
        /// </summary>
        private void ConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == OaeGraphConfiguration.GraphLayoutPropertyName)
            {
                OnGraphLayoutChanged();
            }
            else if (e.PropertyName == OaeGraphConfiguration.LayoutPropertyName)
            {
                OnEarChanged();
            }
        }

        /// <summary>
        /// RowCount is set before sizing because GetHeaderPadding depends on it; the forced update
        /// resizes graphs even when the visible count is unchanged.
        /// </summary>
        private void OnGraphLayoutChanged()
        {
            GraphHeightWidthRatio = GetGraphHeghtWidthRatio();
            ColumnCount = configuration.GraphLayout.Columns;
            RowCount = configuration.GraphLayout.Rows;

            var graphCount = configuration.GraphLayout.GraphCount;

            UpdateSizedItems(GetGraphSize(), graphCount, true);
        }

        /// <summary>
        /// Updates the SizedItems list to contain the correct number of graphs.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <param name="graphCount">The graph count.</param>
        /// <param name="forceResize">if set to <c>true</c> [force resize].</param>
        private void UpdateSizedItems(Size size, int graphCount, bool forceResize = false)
        {
            // In design mode the first view model stands in for every cell: the same instance is
            // added repeatedly, e.g. a count of 4 with SizedItems empty adds it four times, and
            // shrinking removes the entry at index graphCount until exactly graphCount remain.
            if (IsDesignMode)
            {
                var viewModel = ViewModels.FirstOrDefault();
                if (viewModel == null) return;

                viewModel.GraphHeight = size.Height;
                viewModel.GraphWidth = size.Width;

                if (graphCount == SizedItems.Count && !forceResize) return;

                if (graphCount > SizedItems.Count)
                {
                    while (graphCount - SizedItems.Count > 0)
                    {
                        SizedItems.Add(viewModel);
                    }
                }
                else
                {
                    while (SizedItems.Count - graphCount > 0)
                    {
                        SizedItems.RemoveAt(graphCount);
                    }
                }

                return;
            }

            // Every view model gets the new size, hidden ones included; visibility follows the
            // index, so with 6 view models and a count of 4, indices 4 and 5 are removed and 0 to
            // 3 are added if missing.
            for (int i = 0; i < ViewModels.Count; i++)
            {
                var viewModel = ViewModels[i];
                viewModel.GraphHeight = size.Height;
                viewModel.GraphWidth = size.Width;

                if (i >= graphCount && SizedItems.Contains(viewModel))
                {
                    SizedItems.Remove(viewModel);
                }
                else if (i < graphCount && !SizedItems.Contains(viewModel))
                {
                    SizedItems.Add(viewModel);
                }
            }
        }

        /// <summary>
        /// Extra vertical space for headers depends on the row count: 25 for 2 rows, 65 for 4, and
        /// 0 for any other count.
        /// </summary>
        protected override int GetHeaderPadding()
        {
            var padding = 0;

            switch (RowCount) 
            {
                case 2:
                    padding = 25;
                    break;
                case 4:
                    padding = 65;
                    break;
            }

            return padding;
        }

        protected override void ResizeItems(double width, double height, bool forceToResize = false)
        {
            // With no view models, or a change under Adjustment in both directions and no forcing,
            // only the stored size is updated, so the next comparison is against the latest size;
            // e.g. a height going from 500 to 507 with the width unchanged skips the relayout.
            if (!ViewModels.Any() || (!forceToResize && Math.Abs((int)(height - ViewHeight)) < Adjustment && Math.Abs((int)width - ViewWidth) < Adjustment))
            {
                ViewHeight = height;
                ViewWidth = width;
                return;
            }

            ViewHeight = height;
            ViewWidth = width;
            var graphCount = configuration.GraphLayout.GraphCount;
            var graphSize = GetGraphSize();

            UpdateSizedItems(graphSize, graphCount, false);
        }

        protected override void InitializeGraphSize(Size size)
        {
            ViewWidth = size.Width;
            ViewHeight = size.Height;
            // This is double division, so a zero ViewWidth gives an infinite or NaN value rather
            // than an exception.
            GraphHeightWidthRatio = ViewHeight / ViewWidth;
        }

        protected override void CreateGraphs()
        {
            // Without a session no graphs are created, ViewModels stays empty and nothing is ever
            // shown.
            if (dataProvider?.Session == null)
            {
                return;
            }

            var session = dataProvider.Session;

            List<OAEScreenerTest> tempList;
            // Design mode takes all marked tests regardless of ear and then assigns the configured
            // layout to each test's Ear below.
            if (IsDesignMode)
            {
                tempList = session.FindTests<OAEScreenerTest>(x => x.Marked);
            }
            else
            {
                tempList = session.FindTests<OAEScreenerTest>(x => x.Marked && Equals(x.Ear, configuration.Layout));
            }

            if (!tempList.Any())
            {
                AddNoMatchingOaeRecordsViewModels();
            }
            else
            {
                // The test type's default ordering decides which tests land in the first
                // GraphCount slots and are shown.
                tempList.Sort();

                foreach (OAEScreenerTest t in tempList)
                {
                    if (IsDesignMode)
                    {
                        t.Ear = configuration.Layout;
                    }

                    ViewModels.Add(new OaeGraphViewModel(configuration, t, IsDesignMode));
                }
            }
        }

        /// <summary>
        /// One placeholder per grid cell, e.g. 2 rows by 2 columns gives 4, each with its own
        /// configuration copy and an unmarked DP test whose values are all NaN; both are tracked in
        /// the lists so Dispose can release them.
        /// </summary>
        private void AddNoMatchingOaeRecordsViewModels()
        {
            for (int row = 0; row < configuration.GraphLayout.Rows; row++)
            {
                for (int col = 0; col < configuration.GraphLayout.Columns; col++)
                {
                    var oaeGraphConfiguration = new OaeGraphConfiguration(configuration);
                    oaeGraphConfigurationList.Add(oaeGraphConfiguration);

                    var dpTest = new DpTest
                    {
                        Ear = configuration.Layout,
                        CreationDate = new DateTime(2013, 6, 25, 1, 26, 25),
                        Protocol = Protocol.DP15_12.RawData,
                        TestType = TestType.DP.Value,
                        TestDataList = CreateDefaultOaeDataList(Protocol.DP15_12.RawData),
                        Marked = false
                    };
                    
                    dpTestList.Add(dpTest);

                    var oaeGraphViewModel = new OaeGraphViewModel(oaeGraphConfiguration, dpTest, false);
                    ViewModels.Add(oaeGraphViewModel);
                }
            }
        }

        private static IEnumerable<TestData> CreateDefaultOaeDataList(string selectedProtocol)
        {
            // One entry per frequency label of the protocol with NaN values and NoResult; Select
            // is deferred, so each enumeration of the result creates new TestData objects.
            return ProtocolFrequencyLabelsMapper.Lookup(selectedProtocol).Select(f => new TestData
            { 
                FrequencyLabel = f, Emission = Double.NaN, Result = Result.NoResult, SNR = Double.NaN, NF = Double.NaN
            });
        }

        /// <summary>
        /// Example with ViewWidth 1010, ViewHeight 535, padding 10, 2 by 2 grid and ratio 1.4: the
        /// space is 500 by 500, each cell 500 wide and 250 high; the ratio branch narrows width to
        /// 250 / 1.4 = 178.57, and height becomes 250 * 0.95 = 237.5.
        /// </summary>
        protected override Size GetGraphSize()
        {
            var ratio = GetGraphHeghtWidthRatio();
            var availablePrintSpaceHeight = ViewHeight - (InternalPadding + GetHeaderPadding());
            var width = (ViewWidth - InternalPadding) / ColumnCount;
            var height = availablePrintSpaceHeight / RowCount;

            // Take into account the size ratio.
            if (ratio >= 1.4)
            {
                width = Math.Min(width, height / ratio);
                var newHeight = width * ratio;
                height = Math.Min(height, newHeight);
                width = height / ratio;
            }
            else
            {
                // Below 1.4 only the height is capped by width times ratio; the width keeps the
                // full cell width, e.g. ratio 1.0 in the example above gives 500 by 237.5.
                height = Math.Min(height, width * ratio);
            }

            // The 5% reduction applies to height only, so the returned size no longer matches the
            // ratio exactly.
            height = height * 0.95;

            return new Size(width, height);
        }

        #endregion

        /// <summary>
        /// Forwards to SizedItems entries only; in design mode one instance may appear several
        /// times and is called once per occurrence.
        /// </summary>
        public void OnEarChanged()
        {
            if (!IsDesignMode)
                return;

            foreach (var viewModel in SizedItems)
            {
                viewModel.OnEarChanged();
            }
        }

        /// <summary>
        /// Options change the ratio used by GetGraphSize, so a forced resize follows the
        /// notifications.
        /// </summary>
        public void OnGraphOptionChanged()
        {
            foreach (var viewModel in SizedItems)
            {
                viewModel.OnGraphOptionChanged();
            }
            ResizeItems(ViewWidth, ViewHeight, true);
        }

        /// <summary>
        /// Picks the height-to-width ratio from the selected graph sections, with larger values
        /// when the test FindTest returns has more frequency labels than MidLabelsCount; e.g. value
        /// graph and data table on a non-verbose test give 1.2, and no section selected gives 0.5.
        /// </summary>
        private double GetGraphHeghtWidthRatio()
        {
            var graphOptions = configuration.OaeGraphOptions;

            var showValueGraph = graphOptions.ValueGraph.IsSelected;
            var showBarChart = graphOptions.BarChart.IsSelected;
            var showDataTable = graphOptions.DataTable.IsSelected;

            var test = dataProvider?.Session?.FindTest<OAEScreenerTest>();
            var isVerboseOaeGraph = test != null && test.FrequencyLabels.Count() > FrequencyLabel.MidLabelsCount;

            var ratio = 1.0;
            if (showValueGraph && showBarChart && showDataTable)
            {
                ratio = isVerboseOaeGraph ? 1.625 : 1.4;
            }
            else if (showValueGraph && showBarChart)
            {
                ratio = 1.25;
            }
            else if ((showValueGraph || showBarChart) && showDataTable)
            {
                ratio = isVerboseOaeGraph ? 1.3 : 1.2;
            }
            else if (showValueGraph || showBarChart)
            {
                ratio = 1;
            }
            else if (showDataTable)
            {
                ratio = isVerboseOaeGraph ? 1 : 0.8;
            }
            else
            {
                ratio = 0.5;
            }
            return ratio;
        }

        /// <summary>
        /// Unsubscribes first, disposes each view model once through ViewModels (SizedItems may
        /// repeat an instance), then the placeholder configurations and tests, and disposes the
        /// shared configuration only outside design time before the base.
        /// </summary>
        public override void Dispose()
        {
            configuration.PropertyChanged -= ConfigurationPropertyChanged;

            foreach (var viewModel in ViewModels)
            {
                viewModel.Dispose();
            }
            
            ViewModels.Clear();
            SizedItems.Clear();

            foreach (var o in oaeGraphConfigurationList)
            {
                o?.Dispose();
            }

            oaeGraphConfigurationList.Clear();

            foreach (var t in dpTestList)
            {
                t?.Dispose();
            }

            dpTestList.Clear();

            if (!dataProvider.IsDesignTime)
            {
                configuration?.Dispose();
            }
            
            base.Dispose();
        }
    }
}
