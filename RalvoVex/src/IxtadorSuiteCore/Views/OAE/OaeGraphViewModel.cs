/*
 * Turns a graph configuration and one OAE screener test into the data an OAE graph screen binds
 * to. The constructor wraps the test in a TE or DP test view model, then applies the configuration
 * in four steps: graph and table visibility, chart legend, norm data, and the side summary panels.
 * Each of those steps is a public method that can be called again on its own to re-apply one
 * option group. Each summary entry gets a value provider that reads a field from the wrapped test.
 * Providers, blank padding options and summary properties are kept in fields so that Dispose can
 * release them together with the test view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using static ValbeLia.IxtadorOAEScreener.Protocol;
using ComponentConfiguration = ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration.OaeGraphConfiguration;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    /// <summary>
    /// Translates the OaeGraphConfiguration model into view data for display.
    /// </summary>
    public class OaeGraphViewModel : VariableGraphViewModel
    {
        // fields
        private readonly ComponentConfiguration configuration;
        /// <summary>
        /// Assigned only in the constructor. Every chart, header and summary value in this class is
        /// read through it.
        /// </summary>
        private OaeTestViewModel testViewModel;
        private readonly ObservableCollection<ViewModelConfigurationOptionProperty> leftTestSummaryPropertiesCollection;
        private readonly ObservableCollection<ViewModelConfigurationOptionProperty> rightTestSummaryPropertiesCollection;
        /// <summary>
        /// Every provider made by GetValueProvider is added here and is never removed before
        /// Dispose. Because each summary rebuild adds more, the list holds the providers of every
        /// rebuild since construction.
        /// </summary>
        private readonly List<IPropertyValueProvider> providerList;
        /// <summary>
        /// Holds the blank right-column options that UpdateSelectedSummaryItems creates for
        /// padding. They are owned by this class and disposed in Dispose.
        /// </summary>
        private readonly List<OrderedOption> orderedOptionList;
        private Visibility dataTableVisiblity;
        private Visibility valueGraphVisibility;
        private Visibility barChartVisibility;
        private Visibility leftTestInformVisibility;
        private Visibility rightTestInformVisibility;

        /// <summary>
        /// Constructor for OaeGraphViewModel
        /// </summary>
        /// <param name="config">Configuration for view.</param>
        /// <param name="test">OAE screener test.</param>
        /// <param name="isDesignMode">whether current in design mode.</param>
        public OaeGraphViewModel(ComponentConfiguration config, OAEScreenerTest test, bool isDesignMode)
        {
            // IsDesignMode and configuration must be set before CreateOaeTestViewModel runs,
            // because it reads IsDesignMode and, through ShowNormData, the configuration.
            IsDesignMode = isDesignMode;
            configuration = config;
            providerList = new List<IPropertyValueProvider>();
            orderedOptionList = new List<OrderedOption>();

            testViewModel = CreateOaeTestViewModel(test);
            // Both collections must exist before UpdateSelectedSummaryItems is called below, since
            // that method clears them and then fills them.
            leftTestSummaryPropertiesCollection = new ObservableCollection<ViewModelConfigurationOptionProperty>();
            rightTestSummaryPropertiesCollection = new ObservableCollection<ViewModelConfigurationOptionProperty>();
            // These calls use the same handlers that re-apply single options later. Here they set
            // the starting state from the configuration, and they need testViewModel to be created
            // first.
            OnGraphOptionChanged();
            OnChartLegendOptionChanged();
            OnNormDataOptionChanged();
            UpdateSelectedSummaryItems();
        }

        //properties
        public string EarHeader => testViewModel.OaeScreenerTest.Ear.LinguaFranca;

        public string ProtocolHeader => testViewModel.OaeScreenerTest.Protocol;

        public ComponentConfiguration ComponentConfiguration => configuration;

        /// <summary>
        /// This viewmodel contains all the data that can viewed in the screen of the graph.
        /// For example, this viewmodel contains the test result, test data, oae screener setting, graphs settings.
        /// </summary>
        public OaeTestViewModel OaeTestViewModel => testViewModel;

        /// <summary>
        /// Gets the observable collection for the information displayed next to the left ear graph.
        /// </summary>
        public ObservableCollection<ViewModelConfigurationOptionProperty> LeftTestInformationProperties => leftTestSummaryPropertiesCollection;

        /// <summary>
        /// Gets the observable collection for the information displayed next to the right ear graph.
        /// </summary>
        public ObservableCollection<ViewModelConfigurationOptionProperty> RightTestInformationProperties => rightTestSummaryPropertiesCollection;

        public Visibility DataTableVisibility
        {
            get { return dataTableVisiblity; }
            // Unlike the other visibility setters, this one raises the change event even when the
            // value is the same.
            set
            {
                dataTableVisiblity = value;
                RaisePropertyChangedEvent("DataTableVisibility");
            }
        }

        public Visibility ValueGraphVisibility
        {
            get => valueGraphVisibility;
            set
            {
                // Skipping unchanged values means a repeated call to OnGraphOptionChanged raises
                // no event for options that did not change.
                if (valueGraphVisibility == value)
                    return;

                valueGraphVisibility = value;
                RaisePropertyChangedEvent("ValueGraphVisibility");
            }
        }

        public Visibility BarChartVisibility
        {
            get => barChartVisibility;
            set
            {
                if (barChartVisibility == value)
                    return;

                barChartVisibility = value;
                RaisePropertyChangedEvent("BarChartVisibility");
            }
        }

        public Visibility LeftTestInformationVisibility
        {
            get => leftTestInformVisibility;
            set
            {
                if (leftTestInformVisibility == value)
                    return;

                leftTestInformVisibility = value;
                RaisePropertyChangedEvent("LeftTestInformationVisibility");
            }
        }

        public Visibility RightTestInformationVisibility
        {
            get => rightTestInformVisibility;
            set
            {
                if (rightTestInformVisibility == value)
                    return;

                rightTestInformVisibility = value;
                RaisePropertyChangedEvent("RightTestInformationVisibility");
            }
        }

        public ComponentConfiguration GraphConfiguration => configuration;

        private bool ShowValueGraph => configuration.OaeGraphOptions.ValueGraph.IsSelected;

        private bool ShowBarChart => configuration.OaeGraphOptions.BarChart.IsSelected;

        private bool ShowNormData => configuration.OaeGraphOptions.NormData.IsSelected;

        private bool ShowDataTable => configuration.OaeGraphOptions.DataTable.IsSelected;

        /// <summary>
        /// In design mode, an empty test is filled with placeholder rows for its protocol. The
        /// placeholder rows are written onto the test object that was passed in, so the caller's
        /// test is modified.
        /// </summary>
        private OaeTestViewModel CreateOaeTestViewModel(OAEScreenerTest oaeTest) {
            if (this.IsDesignMode && !oaeTest.TestDataList.Any())
            {
                oaeTest.TestDataList = CreateDefaultDataList(oaeTest.Protocol);
            }

            OaeTestViewModel vm;
            // TE tests get a TeTestViewModel and all other tests get a DpTestViewModel.
            // OnNormDataOptionChanged depends on this choice through its type check.
            if (oaeTest.IsTeType)
            {
                vm = new TeTestViewModel()
                {
                    MinWidth = 47,
                    GridLineVisibility = Telerik.Windows.Controls.GridView.GridLinesVisibility.None
                };
            }
            else {
                vm = new DpTestViewModel()
                {
                    MinWidth = 40,
                    GridLineVisibility = Telerik.Windows.Controls.GridView.GridLinesVisibility.None
                };
            }

            // Update fills the new view model from the test before the design-mode norm-data flag
            // is set on its OaeScreenerTest.
            vm.Update(oaeTest);

            if (IsDesignMode)
            {
                // Only in design mode is the norm-data option copied onto the test model. It is
                // forced to false for TE tests.
                vm.OaeScreenerTest.ShowNormData = ShowNormData && !oaeTest.IsTeType;
            }

            return vm;
        }

        private IEnumerable<TestData> CreateDefaultDataList(string protocol)
        {
            // Makes one row per frequency label of the protocol. The values are NaN and the result
            // is NoResult, so the chart has categories but no measured points.
            return ProtocolFrequencyLabelsMapper.Lookup(protocol)
                .Select(f => new TestData
                {
                    FrequencyLabel = f,
                    Emission = Double.NaN,
                    Result = Result.NoResult,
                    SNR = Double.NaN,
                    NF = Double.NaN
                });
        }

        public void OnEarChanged()
        {
            // The layout chosen in the configuration becomes the ear of both the test and the
            // value chart. After that the summary panels are rebuilt and EarHeader is raised, so
            // the new ear is shown.
            OaeTestViewModel.OaeScreenerTest.Ear =  this.configuration.Layout;
            OaeTestViewModel.ValueChartViewModel.Ear = this.configuration.Layout;
            UpdateSelectedSummaryItems();
            RaisePropertyChangedEvent("EarHeader");
        }

        public void OnGraphOptionChanged()
        {
            BarChartVisibility = ShowBarChart ? Visibility.Visible : Visibility.Collapsed;
            ValueGraphVisibility = ShowValueGraph ? Visibility.Visible : Visibility.Collapsed;
            DataTableVisibility = ShowDataTable ? Visibility.Visible : Visibility.Collapsed;
        }

        public void OnNormDataOptionChanged() {
            // Norm data is shown only for DP tests, even when the option is selected. The same
            // flag drives both the data and its legend entry.
            bool normData = ShowNormData && OaeTestViewModel is DpTestViewModel;
            OaeTestViewModel.ValueChartViewModel.ShowNormData = normData;
            OaeTestViewModel.ValueChartViewModel.NormDataLegendVisibility = normData ? Visibility.Visible : Visibility.Collapsed;
        }

        public void OnChartLegendOptionChanged()
        {
            // A single legend option controls the legends of both the value chart and the bar
            // chart.
            Visibility visibility = configuration.OaeGraphOptions.ChartLegend.IsSelected
                ? Visibility.Visible
                : Visibility.Collapsed;

            OaeTestViewModel.ValueChartViewModel.LegendVisibility = visibility;
            OaeTestViewModel.BarChartViewModel.LegendVisibility = visibility;

        }

        /// <summary>
        /// Updates the OAE Test Summary panels at the sides of the graph based on the selected OAE Test Summary Configurations.
        /// </summary>
        public void UpdateSelectedSummaryItems()
        {
            // Both columns are rebuilt from nothing on every call, in the order of the
            // configuration's selected items.
            leftTestSummaryPropertiesCollection.Clear();
            rightTestSummaryPropertiesCollection.Clear();

            ObservableCollection<OrderedOption> selectedConfigOptions = configuration.OaeTestSummaryOptions.SelectedItems;
            int itemCount = selectedConfigOptions.Count;

            if (itemCount != 0)
            {
                // This is the ceiling of half the count. For 5 items it is 5/2 + 5%2 = 3, so the
                // left column gets items 0 to 2 and the right column gets items 3 and 4. For 4
                // items it is 2, and the columns get items 0–1 and 2–3.
                int columnSize = itemCount / 2 + itemCount % 2;
                for (int i = 0; i < columnSize; i++)
                {
                    OrderedOption leftOption = selectedConfigOptions[i];
                    OrderedOption rightOption;

                    // This is true only for an odd count on the last row. For example, with 5
                    // items at i = 2, 3 + 2 == 5, so the right column is padded to match the left.
                    if ((columnSize + i) == itemCount)
                    {
                        // The padding option has an empty name, so GetValueProvider falls through
                        // to its default branch and shows an empty string.
                        rightOption = new OrderedOption(true, String.Empty, 0);
                        orderedOptionList.Add(rightOption);
                    }
                    else
                    {
                        rightOption = selectedConfigOptions[columnSize + i];
                    }

                    leftTestSummaryPropertiesCollection.Add(new ViewModelConfigurationOptionProperty(leftOption, GetValueProvider(leftOption.Name), true));
                    rightTestSummaryPropertiesCollection.Add(new ViewModelConfigurationOptionProperty(rightOption, GetValueProvider(rightOption.Name), true));
                }
            }

            // adjust the visibility
            LeftTestInformationVisibility = leftTestSummaryPropertiesCollection.Any() ? Visibility.Visible : Visibility.Collapsed;
            RightTestInformationVisibility = rightTestSummaryPropertiesCollection.Any() ? Visibility.Visible : Visibility.Collapsed;

            //notify the UI that the visibility has changed.
            RaisePropertyChangedEvent("LeftTestInformationVisibility");
            RaisePropertyChangedEvent("RightTestInformationVisibility");
        }

        /// <summary>
        /// Maps a summary option name to a provider whose ValueFunc formats one field of the
        /// wrapped test. Each provider is built around testViewModel.OaeScreenerTest. An unknown
        /// name, including the empty padding name, gives a provider that always returns an empty
        /// string.
        /// </summary>
        private IPropertyValueProvider GetValueProvider(string propertyMoniker)
        {
            IPropertyValueProvider value;

            if (propertyMoniker == "Ear")
            {
                // Ear and Protocol ignore the test argument and read the header properties. Those
                // properties follow testViewModel, not the instance passed to the provider.
                value = new PrincipalValueProvider<OAEScreenerTest>(testViewModel.OaeScreenerTest)
                {
                    ValueFunc = test => EarHeader
                };
            }
            else if (propertyMoniker == "Protocol")
            {
                value = new PrincipalValueProvider<OAEScreenerTest>(testViewModel.OaeScreenerTest)
                {
                    ValueFunc = test => ProtocolHeader
                };
            }
            else if (propertyMoniker == "Result")
            {
                // Shows nothing for a missing test or for the Disable and None statuses. Any other
                // status shows its LinguaFranca text.
                value = new PrincipalValueProvider<OAEScreenerTest>(testViewModel.OaeScreenerTest)
                {
                    ValueFunc = test => (test == null) ||
                                        ObjectUtil.EqualsOneOf(test.TestStatus, TestStatus.Disable, TestStatus.None)
                                            ? String.Empty
                                            : test.TestStatus.LinguaFranca
                };
            }
            else if (propertyMoniker == "AvgTime")
            {
                // The average time is shown only when it is positive, so a zero or negative value
                // gives an empty cell.
                value = new PrincipalValueProvider<OAEScreenerTest>(testViewModel.OaeScreenerTest)
                {
                    ValueFunc = test => ((test != null) && (test.TAvg > 0))
                        ? Convert.ToString(test.TAvg)
                        : String.Empty
                };
            }
            else if (propertyMoniker == "ProbeSerial")
            {
                value = new PrincipalValueProvider<OAEScreenerTest>(testViewModel.OaeScreenerTest)
                {
                    ValueFunc = test => (test == null)
                        ? String.Empty
                        : test.ProbeSerial
                };
            }
            else if (propertyMoniker == "PassFrequencies")
            {
                value = new PrincipalValueProvider<OAEScreenerTest>(testViewModel.OaeScreenerTest)
                {
                    ValueFunc = test => ((test != null) && (test.PassFrequencies > 0))
                        ? Convert.ToString(test.PassFrequencies)
                        : String.Empty
                };
            }
            else if (propertyMoniker == "MinAmplitude")
            {
                // Unlike the other numeric fields, the minimum pass value is shown only when it is
                // below zero. Zero or a positive value leaves the cell empty.
                value = new PrincipalValueProvider<OAEScreenerTest>(testViewModel.OaeScreenerTest)
                {
                    ValueFunc = test => ((test != null) && (test.MinPassValue < 0))
                        ? Convert.ToString(test.MinPassValue)
                        : String.Empty
                };
            }
            else if (propertyMoniker == "PassSnr")
            {
                // Needs both a positive pass-frequency count and a positive SNR. It formats with
                // the invariant culture, so a fractional value such as 6.5 shows as "6.5" whatever
                // the UI culture is.
                value = new PrincipalValueProvider<OAEScreenerTest>(testViewModel.OaeScreenerTest)
                {
                    ValueFunc = test => ((test != null) && (test.PassFrequencies > 0) && (test.PassSNR > 0))
                        ? Convert.ToString(test.PassSNR, CultureInfo.InvariantCulture)
                        : String.Empty
                };
            }
            else
            {
                value = new PrincipalValueProvider<OAEScreenerTest>(testViewModel.OaeScreenerTest)
                {
                    ValueFunc = test => String.Empty
                };
            }

            providerList.Add(value);

            return value;
        }

        #region IDisposable Members

        public override void Dispose()
        {
            // The cast with ?. skips any provider in the list that is not a PrincipalValueProvider
            // of OAEScreenerTest.
            foreach (IPropertyValueProvider provider in providerList)
            {
                (provider as PrincipalValueProvider<OAEScreenerTest>)?.Dispose();
            }

            providerList.Clear();

            foreach(OrderedOption orderedItem in orderedOptionList)
            {
                orderedItem.Dispose();
            }

            orderedOptionList.Clear();

            // The summary properties are disposed before the collections are cleared. After that,
            // the collections no longer hold references to them.
            foreach (var property in leftTestSummaryPropertiesCollection)
            {
                property.Dispose();
            }

            foreach (var property in rightTestSummaryPropertiesCollection)
            {
                property.Dispose();
            }

            leftTestSummaryPropertiesCollection.Clear();
            rightTestSummaryPropertiesCollection.Clear();

            // The wrapped test view model is disposed here, after all summary resources and just
            // before the base class is disposed.
            this.testViewModel.Dispose();

            base.Dispose();
        }

        #endregion
    }
}
