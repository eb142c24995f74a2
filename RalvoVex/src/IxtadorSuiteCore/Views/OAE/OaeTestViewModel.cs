/*
 * Extends the screener test view model with the detail view of one OAE test: header labels, result
 * texts, chart state and a per-point data list. A second PropertyFactory, separate from the one
 * the base class builds, holds every property declared here. Update reads a test into these
 * properties, rebuilds the DataViewModel list and passes the same test to the bar and value chart
 * view models. The ChartType setter keeps the chart title and both chart visibilities in step.
 * Dispose releases the chart models, the data models and this factory, then calls the base.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Source.Views.OAE;
using Telerik.Windows.Controls.GridView;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE {
    public abstract class OaeTestViewModel : OaeScreenerTestViewModel {
        /// <summary>
        /// Each name is resolved once from a property selector, then passed to the factory in the
        /// constructor so the matching Property raises change notifications under that name.
        /// </summary>
        public static string FrequencyHeaderPropertyName = GetPropertyName( x => x.FrequencyHeader );
        private Property<string> frequencyHeaderProperty;

        public static string L2HeaderPropertyName = GetPropertyName( x => x.L2Header );
        private Property<string> l2HeaderProperty;

        public static string L1VisiblePropertyName = GetPropertyName( x => x.L1Visible );
        private Property<bool> l1VisibleProperty;

        /// <summary>
        /// The emission header property name
        /// </summary>
        public static string EmissionHeaderPropertyName = GetPropertyName( x => x.EmissionHeader );
        private Property<string> emissionHeaderProperty;

        public static string ChartTitlePropertyName = GetPropertyName( x => x.ChartTitle );

        public static string ChartTypePropertyName = GetPropertyName( x => x.ChartType );
        public static string BarChartVisibilityPropertyName = GetPropertyName( x => x.BarChartVisibility );
        public static string ValueChartVisibilityPropertyName = GetPropertyName( x => x.ValueChartVisibility );

        public static string ShowGraphPropertyName = GetPropertyName( x => x.ShowGraph );
        public static string ShowTablePropertyName = GetPropertyName( x => x.ShowTable );

        public static string MarkedPropertyName = GetPropertyName( x => x.Marked );

        public static string InstrumentSnPropertyName = GetPropertyName( x => x.InstrumentSn );
        public static string ProbeSerialPropertyName = GetPropertyName( x => x.ProbeSerial );

        public static string AvgTimePropertyName = GetPropertyName( x => x.AvgTime );
        public static string MinWidthPropertyName = GetPropertyName( x => x.MinWidth );

        public static string GridLineVisibilityPropertyName = GetPropertyName( x => x.GridLineVisibility );

        public static string MinAmplitudePropertyName = GetPropertyName( x => x.MinAmplitude );
        public static string PassFrequenciesPropertyName = GetPropertyName( x => x.PassFrequencies );
        public static string PassSnrPropertyName = GetPropertyName( x => x.PassSnr );


        private Property<string> chartTitleProperty;
        private Property<ChartType> chartTypeProperty;
        private Property<bool> showGraphProperty;
        private Property<bool> showTableProperty;
        private Property<bool> markedProperty;
        private Property<double> minWidthProperty;
        private Property<GridLinesVisibility> gridLineVisibilityProperty;

        private Property<string> instrumentSnProperty;
        private Property<string> probeSerialProperty;
        private Property<string> avgTimeProperty;
        private Property<string> minAmplitudeProperty;
        private Property<string> passFrequenciesProperty;
        private Property<string> passSnrProperty;

        private BarChartViewModel barChartViewModel;
        private ValueChartViewModel valueChartViewModel;

        /// <summary>
        /// The collection object is never replaced. Update empties it and refills it in place, so a
        /// view bound to TestDataList keeps the same instance.
        /// </summary>
        protected readonly ObservableCollection<DataViewModel> testDataList;

        private Property<Visibility> barChartVisibilityProperty;
        private Property<Visibility> valueChartVisibilityProperty;

        /// <summary>
        /// Used to create a factory to create all the properties
        /// </summary>
        private PropertyFactory<OaeTestViewModel> propertyFactory;

        /// <summary>
        /// The implicit base constructor call runs OaeScreenerTestViewModel(), whose
        /// CtorHelper(null) builds the base properties first. Every property below must be created
        /// here before any getter or setter touches its field.
        /// </summary>
        protected OaeTestViewModel() {

            testDataList = new ObservableCollection<DataViewModel>();

            // Uses the base OnPropertyChangedEvent, so properties from both factories raise
            // notifications through the same handler.
            propertyFactory = new PropertyFactory<OaeTestViewModel>( OnPropertyChangedEvent );

            propertyFactory.CreateProperty( ChartTypePropertyName, out chartTypeProperty );
            propertyFactory.CreateProperty( BarChartVisibilityPropertyName, out barChartVisibilityProperty );
            propertyFactory.CreateProperty( ValueChartVisibilityPropertyName, out valueChartVisibilityProperty );

            propertyFactory.CreateProperty( FrequencyHeaderPropertyName, out frequencyHeaderProperty );
            propertyFactory.CreateProperty( L2HeaderPropertyName, out l2HeaderProperty );
            propertyFactory.CreateProperty( L1VisiblePropertyName, out l1VisibleProperty );
            propertyFactory.CreateProperty( EmissionHeaderPropertyName, out emissionHeaderProperty );
            propertyFactory.CreateProperty( InstrumentSnPropertyName, out instrumentSnProperty );
            propertyFactory.CreateProperty( ProbeSerialPropertyName, out probeSerialProperty );
            propertyFactory.CreateProperty( ChartTitlePropertyName, out chartTitleProperty, Resources.ValueGraphPhrase );
            propertyFactory.CreateProperty( ShowGraphPropertyName, out showGraphProperty, false );
            propertyFactory.CreateProperty( ShowTablePropertyName, out showTableProperty, false );
            propertyFactory.CreateProperty( MarkedPropertyName, out markedProperty, false );
            propertyFactory.CreateProperty( PassFrequenciesPropertyName, out passFrequenciesProperty );
            propertyFactory.CreateProperty( PassSnrPropertyName, out passSnrProperty );
            propertyFactory.CreateProperty( MinAmplitudePropertyName, out minAmplitudeProperty );
            propertyFactory.CreateProperty( AvgTimePropertyName, out avgTimeProperty );
            // The 58 default is one of the two values that Update treats as automatic widths.
            propertyFactory.CreateProperty( MinWidthPropertyName, out minWidthProperty, 58d );
            propertyFactory.CreateProperty( GridLineVisibilityPropertyName, out gridLineVisibilityProperty, GridLinesVisibility.Both );

            barChartViewModel = new BarChartViewModel();
            valueChartViewModel = new ValueChartViewModel();

            // Assigning through the setter rather than the field lets the title and both chart
            // visibilities follow the chosen type, but only if it differs from the property's
            // initial value, because the setter returns early on an equal value.
            ChartType = ChartType.ValueGraph;
        }

        /// <summary>
        /// Gets or sets the first frequency header.
        /// </summary>
        public string FrequencyHeader {
            get => frequencyHeaderProperty.Value;
            set => frequencyHeaderProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the L2 header.
        /// </summary>
        public string L2Header {
            get => l2HeaderProperty.Value;
            set => l2HeaderProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the emission header.
        /// </summary>
        public string EmissionHeader {
            get => emissionHeaderProperty.Value;
            set => emissionHeaderProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the L1 visibility.
        /// </summary>
        public bool L1Visible {
            get => l1VisibleProperty.Value;
            private set => l1VisibleProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the test type.
        /// </summary>
        public TestType TestType { get; set; }
        
        /// <summary>
        /// Gets the test data list.
        /// </summary>
        public ObservableCollection<DataViewModel> TestDataList => testDataList;

        /// <summary>
        /// Gets the bar chart view model.
        /// </summary>
        public BarChartViewModel BarChartViewModel => barChartViewModel;

        /// <summary>
        /// Gets the value chart view model.
        /// </summary>
        public ValueChartViewModel ValueChartViewModel => valueChartViewModel;

        /// <summary>
        /// Gets or sets the title of the chart.
        /// </summary>
        public string ChartTitle {
            get => chartTitleProperty.Value;
            private set => chartTitleProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the type of the chart.
        /// </summary>
        public ChartType ChartType {
            get => chartTypeProperty.Value;
            set {
                // Returning early on an unchanged value avoids resetting the title and the
                // visibilities and raising change events again.
                if( Equals( chartTypeProperty.Value, value ) ) {
                    return;
                }
                var valueGraph = value.Equals( ChartType.ValueGraph );
                var barChart = value.Equals( ChartType.BarChart );
                chartTypeProperty.Value = value;
                // For example, BarChart gives BarChartPhrase, a collapsed value chart and a
                // visible bar chart. A value that is neither type gives an empty title with both
                // charts collapsed.
                ChartTitle = valueGraph ? Resources.ValueGraphPhrase : barChart ? Resources.BarChartPhrase : string.Empty;
                ValueChartVisibility = valueGraph ? Visibility.Visible : Visibility.Collapsed;
                BarChartVisibility = barChart ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets the value chart visibility.
        /// </summary>
        public Visibility ValueChartVisibility {
            get => valueChartVisibilityProperty.Value;
            set => valueChartVisibilityProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the bar chart visibility.
        /// </summary>
        public Visibility BarChartVisibility {
            get => barChartVisibilityProperty.Value;
            set => barChartVisibilityProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="OaeTestViewModel"/> is marked.
        /// </summary>
        public bool Marked {
            get => markedProperty.Value;
            set {
                // The equality check stops a repeated value from writing to the model again.
                if( markedProperty.Value.Equals( value ) ) {
                    return;
                }

                markedProperty.Value = value;
                // Writes through to the underlying test so the mark is kept on the model, not only
                // here. In Update the value is read from that same test, which base.Update has
                // just stored, so the write goes back to the object it came from.
                OaeScreenerTest.Marked = value;
            }
        }

        public bool ShowGraph {
            get => showGraphProperty.Value;
            set => showGraphProperty.Value = value;
        }

        public bool ShowTable {
            get => showTableProperty.Value;
            set => showTableProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the instrument serial number.
        /// </summary>
        public string InstrumentSn {
            get => instrumentSnProperty.Value;
            private set => instrumentSnProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the probe serial number.
        /// </summary>
        public string ProbeSerial {
            get => probeSerialProperty.Value;
            private set => probeSerialProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets a string value indicating which frequencies passed.
        /// </summary>
        public string PassFrequencies {
            get => passFrequenciesProperty.Value;
            private set => passFrequenciesProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the minimum amplitude displayed on the result as text.
        /// </summary>
        public string MinAmplitude {
            get => minAmplitudeProperty.Value;
            private set => minAmplitudeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the minimum SNR displayed on the results as text.
        /// </summary>
        public string PassSnr {
            get => passSnrProperty.Value;
            private set => passSnrProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the avg time displayed on the result as text.
        /// </summary>
        public string AvgTime {
            get => avgTimeProperty.Value;
            private set => avgTimeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the minimum width.
        /// </summary>
        public double MinWidth {
            get => minWidthProperty.Value;
            set => minWidthProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the grid line visibility for the value graph and other graphs.
        /// </summary>
        public GridLinesVisibility GridLineVisibility {
            get => gridLineVisibilityProperty.Value;
            set => gridLineVisibilityProperty.Value = value;
        }

        /// <summary>
        /// Updates the view model with the new test
        /// </summary>
        /// <param name="test">The new test</param>
        public override void Update( OAEScreenerTest test ) {

            // A null test leaves every property and the data list as they were.
            if( test == null ) {
                return;
            }

            // base class method updates test pass/fail/refer and date
            base.Update( test );

            // A TE test selects the TE headers and hides L1. Any other type gets the F2, L2 and DP
            // labels with L1 shown.
            var teTest = Equals( test.TestType, TestType.TE.Value );

            L1Visible = !teTest;

            FrequencyHeader = teTest ? Resources.FPhrase : Resources.F2Phrase;
            L2Header = teTest ? Resources.LPhrase : Resources.L2Phrase;

            Marked = test.Marked;

            EmissionHeader = teTest ? Resources.TePhrase : Resources.DpPhrase;
            // Only a negative minimum is shown. For example, -5 becomes "-5" followed by the dB
            // SPL phrase, while 0 or any positive value gives an empty string.
            MinAmplitude = test.MinPassValue < 0 ? $"{test.MinPassValue} {Resources.DbSPLPhrase}" : string.Empty;
            // A count of 3 becomes "3". A count of zero or less is shown as empty.
            PassFrequencies = test.PassFrequencies > 0 ? $"{test.PassFrequencies}" : string.Empty;
            // The SNR depends on the frequency count as well. With PassFrequencies 3 and PassSNR 6
            // the text is "6" plus the dB phrase. If either value is zero or less the text is
            // empty.
            PassSnr = ( test.PassFrequencies > 0 && test.PassSNR > 0 ) ? $"{test.PassSNR} {Resources.DbPhrase}" : string.Empty;
            // A zero average time shows nothing. Otherwise the value is followed by the short
            // seconds phrase, for example "2" plus that phrase.
            AvgTime = ( test.TAvg == 0 ) ? string.Empty : $"{test.TAvg} {Resources.ShortSecondsPhrase}";
            InstrumentSn = test.InstrumentSerialNumber;
            ProbeSerial = test.ProbeSerial;

            // The width is recalculated only while it still holds one of the two automatic values,
            // 58 or 68. A width set to anything else from outside is kept across updates.
            if( ObjectUtil.EqualsOneOf( MinWidth, 68d, 58d ) ) {
                // A TeTest gets 68 and any other test gets 58. Both values pass the check above on
                // the next Update, so the width can switch between them.
                MinWidth = ( test as TeTest ) != null ? 68 : 58;
            }

            // The old data view models are disposed before Clear drops them, since nothing else
            // holds them afterwards.
            foreach( var vm in testDataList ) {
                vm.Dispose();
            }

            testDataList.Clear();
            
            // Builds one DataViewModel per entry, in the same order as the test's data list.
            foreach( var data in test.TestDataList ) {
                testDataList.Add( new DataViewModel( data ) );
            }

            // The chart models get the same test object after the text properties are set.
            barChartViewModel.Update( test );
            valueChartViewModel.Update( test );
        }

        /// <summary>
        /// Releases the objects this class owns: the two chart models, each data view model and
        /// this class's factory. It then calls base.Dispose, which releases the base factory.
        /// </summary>
        public override void Dispose() {
            barChartViewModel.Dispose();
            valueChartViewModel.Dispose();
            foreach( var vm in testDataList ) {
                vm.Dispose();
            }
            testDataList.Clear();
            propertyFactory.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Gets the name of the property using selector.
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <returns></returns>
        private static string GetPropertyName( Expression<Func<OaeTestViewModel, object>> propertyExpression ) {
            // This private overload takes this class as the selector's parameter type, so
            // selectors can reach properties declared here. The public base version only sees the
            // base type's members.
            return TypeUtil.GetPropertyName( propertyExpression );
        }
    }
}
