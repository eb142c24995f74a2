/*
 * Builds the report view of one stapedial reflex growth test. It picks the growth test at
 * DisplayIndex from those the graph configuration matches in the session, copies that test's ear,
 * probe tone, stimulus, seek mode and device into its properties, and spreads a window of at most
 * three of its reflexes over three chart view models. The constructor creates the properties
 * through a PropertyFactory, loads data once, and subscribes to the graph configuration so that
 * any change reloads from the provider's current session. DisplayReflexes and ViewModels share
 * positions: DisplayReflexes[i] is drawn by ViewModels[i], which is ReflexChartViewModel(i+1).
 * When no test matches, UpdateNoMatchingData fills in placeholder values.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;



#endregion

// ReSharper disable CheckNamespace
namespace ValbeLia.IxtadorSuiteCore.Views.Reflex.Growth
// ReSharper restore CheckNamespace
{
    /// <summary>
    ///     View model that supports the rendering of a stapedial growth test
    /// </summary>
    public class GrowthDataViewModelRpt : ReflexDataViewModel
    {
        #region Static Fields

        /// <summary>
        /// Each name is computed once from a lambda over the property, so the string handed to
        /// CreateProperty follows any rename of the property itself.
        /// </summary>
        private static readonly string ReflexChartViewModel1PropertyName =
            GetPropertyName(p => p.ReflexChartViewModel1);

        private static readonly string ReflexChartViewModel2PropertyName =
            GetPropertyName(p => p.ReflexChartViewModel2);

        private static readonly string ReflexChartViewModel3PropertyName =
            GetPropertyName(p => p.ReflexChartViewModel3);

        private static readonly string SelectedChartPropertyName =
            GetPropertyName(p => p.SelectedChart);

        private static readonly string ReflexPolarityDisplayOptionPropertyName = 
            GetPropertyName(p => p.ReflexPolarityDisplayOption);

        private static readonly string DisplayReflexesPropertyName =
            GetPropertyName(p => p.DisplayReflexes);

        private static readonly string ViewModelsPropertyName =
            GetPropertyName(p => p.ViewModels);

        private static readonly string DisplayIndexPropertyName =
            GetPropertyName(p => p.DisplayIndex);

        #endregion

        #region Fields

        /// <summary>
        /// Backing stores for the bindable properties; all are created in the constructor by
        /// propertyFactory, whose change callback is OnPropertyChangedEvent.
        /// </summary>
        private readonly Property<ReflexChartViewModel> reflexChartViewModel1Property;
        private readonly Property<ReflexChartViewModel> reflexChartViewModel2Property;
        private readonly Property<ReflexChartViewModel> reflexChartViewModel3Property;
        private readonly Property<ReflexChartViewModel> selectedChartProperty;
        private readonly Property<ReflexPolarityOption> reflexPolarityDisplayOptionProperty;
        private readonly Property<ObservableCollection<ReflexThresholdTympanometry>> displayReflexesProperty;

        #region Property Declarations

        /// <summary>
        /// Position among the matching growth tests; UpdateData(Session) reads it to pick which
        /// test to show.
        /// </summary>
        private Property<int> displayIndexProperty;

        #endregion


        private readonly PropertyFactory<GrowthDataViewModelRpt> propertyFactory;
        /// <summary>
        /// Wraps the graph configuration whose PropertyChanged event triggers a reload; Dispose
        /// unsubscribes and disposes it.
        /// </summary>
        private readonly PrincipalHolder<IReflexGraphConfiguration>  reflexGraphConfigurationHolder;
        private readonly IReflexChartConfiguration reflexChartConfiguration;
        /// <summary>
        /// Source of the session read by the change handler, so a reload after a configuration
        /// change uses the provider's current session rather than the one captured at construction.
        /// </summary>
        private IDataProvider dataProvider;
        /// <summary>
        /// Captured at construction and read by the constructor's first load.
        /// </summary>
        private readonly Session session;
        /// <summary>
        /// Holds the three chart view models in chart order; index positions must stay aligned with
        /// DisplayReflexes.
        /// </summary>
        private Property<ObservableCollection<ReflexChartViewModel>> viewModels;
        private string intensityOrDeflection;
        /// <summary>
        /// Reentrancy guard for UpdateData(Session); set for the whole load and cleared in its
        /// finally block.
        /// </summary>
        private bool updateInProgress;
        #endregion

        public GrowthDataViewModelRpt(IReflexGraphConfiguration reflexGraphconfiguration, IReflexChartConfiguration configuration, IDataProvider dataProvider, Int32 displayIndex, bool designMode)
            : base(reflexGraphconfiguration, designMode)
        {
            ReflexGrowthTestList = new List<ReflexGrowthTympanometry >();
            intensityOrDeflection = String.Empty;
            // The 'as' cast yields null when the supplied configuration is some other
            // IReflexChartConfiguration implementation.
            reflexChartConfiguration = configuration as ReflexChartConfiguration;
            reflexGraphConfigurationHolder = new PrincipalHolder<IReflexGraphConfiguration>(reflexGraphconfiguration);
            // Any property change on the graph configuration reloads the whole view; Dispose
            // removes this handler.
            reflexGraphConfigurationHolder.Principal.PropertyChanged += Principal_PropertyChanged;
            this.dataProvider = dataProvider;
            session = dataProvider.Session;

            propertyFactory = new PropertyFactory<GrowthDataViewModelRpt>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(ReflexChartViewModel1PropertyName, out reflexChartViewModel1Property, new ReflexChartViewModel(reflexGraphconfiguration, IsDesignMode));
            propertyFactory.CreateProperty(ReflexChartViewModel2PropertyName, out reflexChartViewModel2Property, new ReflexChartViewModel(reflexGraphconfiguration, IsDesignMode));
            propertyFactory.CreateProperty(ReflexChartViewModel3PropertyName, out reflexChartViewModel3Property, new ReflexChartViewModel(reflexGraphconfiguration, IsDesignMode));
            propertyFactory.CreateProperty(SelectedChartPropertyName, out selectedChartProperty);
            // Initial polarity comes from the report configuration; SetReflexViewModel consults it
            // to decide whether Allegro charts are drawn with an inverted range.
            propertyFactory.CreateProperty(ReflexPolarityDisplayOptionPropertyName, out reflexPolarityDisplayOptionProperty, dataProvider.ReportConfiguration.AllegroReflexPolarityOption);
            propertyFactory.CreateProperty(DisplayReflexesPropertyName, out displayReflexesProperty, new ObservableCollection<ReflexThresholdTympanometry>());
            propertyFactory.CreateProperty(ViewModelsPropertyName, out viewModels, new ObservableCollection<ReflexChartViewModel>());
            propertyFactory.CreateProperty(DisplayIndexPropertyName, out displayIndexProperty, displayIndex);

            // Order matters: ViewModels[0..2] must be charts 1..3 so that an index into
            // DisplayReflexes also selects the matching chart.
            ViewModels.Add(ReflexChartViewModel1);
            ViewModels.Add(ReflexChartViewModel2);
            ViewModels.Add(ReflexChartViewModel3);
            // The first load runs last because it reads DisplayIndex, DisplayReflexes and
            // ViewModels, which exist only after the CreateProperty calls above.
            UpdateData(session);
        }

        void Principal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateData(dataProvider.Session);
        }
        #region Public Properties

        /// <summary>
        /// Replaced on every session load with the growth tests the graph configuration matches.
        /// </summary>
        public List<ReflexGrowthTympanometry> ReflexGrowthTestList { get; set; }

        /// <summary>
        /// The test at DisplayIndex in ReflexGrowthTestList, or null when that index is out of
        /// range.
        /// </summary>
        public ReflexGrowthTympanometry ReflexGrowthTest { get;set; }

        public ReflexChartViewModel ReflexChartViewModel1 { get { return reflexChartViewModel1Property.Value; } set { reflexChartViewModel1Property.Value = value; } }
        public ReflexChartViewModel ReflexChartViewModel2 { get { return reflexChartViewModel2Property.Value; } set { reflexChartViewModel2Property.Value = value; } }
        public ReflexChartViewModel ReflexChartViewModel3 { get { return reflexChartViewModel3Property.Value; } set { reflexChartViewModel3Property.Value = value; } }
        public ReflexChartViewModel SelectedChart { get { return selectedChartProperty.Value; } set { selectedChartProperty.Value = value; } }
        public ObservableCollection<ReflexChartViewModel> ViewModels { get { return viewModels.Value; } set { viewModels.Value = value; } }
        public int DisplayIndex { get { return displayIndexProperty.Value; } set { displayIndexProperty.Value = value; } }
        public ObservableCollection<ReflexThresholdTympanometry> DisplayReflexes { get { return displayReflexesProperty.Value; } set { displayReflexesProperty.Value = value; } }
        /// <summary>
        /// Backed by a plain field with a manual change notification rather than a factory
        /// property, so UpdateNoMatchingData can also write the field directly.
        /// </summary>
        public string IntensityOrDeflection 
        {
            get
            {
                return intensityOrDeflection;
            }

            set
            {
                intensityOrDeflection = value;
                RaisePropertyChangedEvent("IntensityOrDeflection");
            }
        }    
        public ReflexPolarityOption ReflexPolarityDisplayOption 
        {
            get
            {
                return reflexPolarityDisplayOptionProperty.Value;
            }

            set
            {
                reflexPolarityDisplayOptionProperty.Value = value;
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; recomputed on each growth update.
        /// </summary>
        public bool ShowScrollButtons { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Comparison delegate ordering reflex tests by their activator stimulus through
        /// Stimulus.CompareTo.
        /// </summary>
        private static int ReflexTympanometrySort(ReflexTympanometry infoA, ReflexTympanometry infoB)
        {
            return ActivatorSort(infoA.Activator, infoB.Activator);
        }

        private static int ActivatorSort(Stimulus infoA, Stimulus infoB)
        {
            return infoA.CompareTo(infoB);
        }

        /// <summary>
        /// Shows the growth test at DisplayIndex among the session's growth tests that the graph
        /// configuration takes in (see VariableGraphListViewModel.FindReflexTests); without one the
        /// report shows no data. A change raised while an update runs starts no second one.
        /// </summary>
        public void UpdateData(Session session)
        {
            // A configuration change raised while a load is running returns here instead of
            // starting a nested load.
            if (updateInProgress) return;

            updateInProgress = true;
            try
            {
                ReflexGrowthTestList = VariableGraphListViewModel.FindReflexTests<ReflexGrowthTympanometry>(session, reflexGraphConfigurationHolder.Principal);
                // ElementAtOrDefault returns null for any out-of-range index, so with two matching
                // tests a DisplayIndex of 2 leads to the no-data path.
                ReflexGrowthTest = ReflexGrowthTestList.ElementAtOrDefault(DisplayIndex);
                if (ReflexGrowthTest == null)
                {
                    UpdateNoMatchingData();
                }
                else
                {
                    UpdateData(ReflexGrowthTest);
                }
            }
            finally
            {
                // The finally block clears the guard even when a load throws, so later changes can
                // still reload.
                updateInProgress = false;
            }
        }

        public void UpdateData(ReflexGrowthTympanometry growth)
        {
            if (growth == null) return;

            // determine if the current test exists in the list
            IsTestFound = true;

            // set basic map values
            earProperty.Value = growth.Ear;
            probeToneProperty.Value = growth.ProbeTone;
            stimulusProperty.Value = growth.Activator;
            stimulusEarProperty.Value = growth.StimulusEarStatus;
            thresholdSeekProperty.Value = growth.ThresholdSeek;
            originalDeviceProperty.Value = growth.OriginatingDevice;

            // set edit info, prefer the marked threshold test, if no marked tests use the main reflex test
            var marked = growth.Reflexes.FirstOrDefault(x => x.Marked);
            // A marked reflex supplies the edit info when one exists; otherwise the growth test
            // itself does.
            base.UpdateData(marked ?? growth);

            // start with some defaults 
            var calibras = new ScaleRange(Enumeration<YAxisScaleReflex>.DefaultValue.MinimumValue, Enumeration<YAxisScaleReflex>.DefaultValue.MaximumValue);

            //if the reflex growth test has y axis values, then use them instead
            var firstReflexTest = growth.Reflexes.FirstOrDefault();
            // Y-axis precedence: the growth test's own limits, then the first reflex's limits,
            // then the YAxisScaleReflex default. Each source is used only when both of its ends
            // are non-NaN.
            if (!double.IsNaN(growth.YAxisMinimum) && !double.IsNaN(growth.YAxisMaximum))
                calibras = new ScaleRange(growth.YAxisMinimum, growth.YAxisMaximum);
            else if (firstReflexTest != null && !double.IsNaN(firstReflexTest.YAxisMinimum) && !double.IsNaN(firstReflexTest.YAxisMaximum))
                calibras = new ScaleRange(firstReflexTest.YAxisMinimum, firstReflexTest.YAxisMaximum);

            // Orders the two ends so that Minimum is never above Maximum; a scale stored as (1.5,
            // -0.5) becomes the range -0.5 to 1.5.
            var yRange = new DoubleRange(Math.Min(calibras.Minimum, calibras.Maximum), Math.Max(calibras.Minimum, calibras.Maximum));

            // Copies the reflexes into a list in their existing order so they can be addressed by
            // position.
            var sortedReflexes = growth.Reflexes.ToList();

            //set up reflex list
            // only showing at most three reflexes, find which three and setup the list
            var idxMin = 0;
            var idxMax = 0;


            // With three reflexes or fewer, all are shown. For an empty list idxMax is -1, so the
            // fill loop adds nothing.
            if (sortedReflexes.Count < 4)
            {
                idxMin = 0;
                idxMax = sortedReflexes.Count - 1;
            }
            else
            {
                var idxMarkedThreshold = sortedReflexes.FirstOrDefault(x => x.Marked);
                // The window centres on the first marked reflex, or on the last reflex when none
                // is marked.
                var idxSelected = idxMarkedThreshold == null ? sortedReflexes.Count - 1 : sortedReflexes.IndexOf(idxMarkedThreshold);

         
                //can't go less than (first reflex +1)
                if (idxSelected == 0)
                {
                    // A selection at the start shows positions 0 to 2.
                    idxMin = 0;
                    idxMax = 2;
                }
                else if (idxSelected >= sortedReflexes.Count - 1)
                {
                    // A selection at the end shows the last three; with six reflexes and none
                    // marked, this gives positions 3 to 5.
                    idxMin = idxSelected - 2;
                    idxMax = idxSelected;
                }
                else
                {
                    // Otherwise the selection sits in the middle: with six reflexes and the mark
                    // at position 2, the window is positions 1 to 3.
                    idxMin = idxSelected - 1;
                    idxMax = idxSelected + 1;
                }
            }
            // Update DisplayReflexes based on the local list of reflexes we start rendering with the selected reflexes
            if (DisplayReflexes.Count > 0)
            {
                DisplayReflexes.Clear();
            }
            // Copies the window, at most three reflexes, into DisplayReflexes, so the chart
            // positions below run from 0 to 2.
            for (var i = idxMin; i <= idxMax; i++)
            {
                DisplayReflexes.Add(sortedReflexes.ElementAt(i)); 
            }
            foreach (var reflex in DisplayReflexes)
            {
                // IndexOf returns the first equal element, so the same reflex object appearing
                // twice would be drawn on the first of its positions.
                var indexOfReflex = DisplayReflexes.IndexOf(reflex);
                // Writes the growth test's ear onto the reflex object itself, so the change is
                // visible to anything else holding that reflex.
                reflex.Ear = growth.Ear;
                var thresholdTest = new ReflexThresholdTympanometry(reflex);
				
                #region Index Definition(s)
				// Each window position 0, 1 or 2 is drawn by the chart with the same index.
				if (indexOfReflex == 0)
				{	
                    SetReflexViewModel(indexOfReflex, ref thresholdTest, yRange, growth.OriginatingDevice);
				}
				if (indexOfReflex == 1)
				{ 
                    SetReflexViewModel(indexOfReflex, ref thresholdTest, yRange, growth.OriginatingDevice);
				}
				if (indexOfReflex == 2)
				{
                    SetReflexViewModel(indexOfReflex, ref thresholdTest, yRange, growth.OriginatingDevice);
				}
                #endregion Index Definition(s)
            }
            // True only when ViewModels holds more than three charts and the view is not in design
            // mode.
            ShowScrollButtons = ViewModels.Count > 3 && !IsDesignMode;
            for (var index = 0; index < ViewModels.Count; index++)
            {
                if (ViewModels[index].Marked)
                {
                    // A marked chart selects the chart after it, or itself when it is last.
                    // Because the loop keeps going, the last marked chart decides; with charts 0
                    // to 2 and only chart 0 marked, chart 1 is selected.
                    SelectedChart = SelectedChart = index == ViewModels.Count - 1 ? ViewModels[index] : ViewModels[index + 1];
                }
            }

            // With no response or no stimulus, the deflection string is shown; otherwise the
            // intensity with an HL suffix, for example "90 HL".
            IntensityOrDeflection = IsNr || IsNs ? ReflexDeflectionString : Intensity + " HL";

            if (IsNr || IsNs)
            {
                // For NR/NS the deflection text starts from the immittance moniker.
                reflexDeflectionStringProperty.Value = immittanceProperty.Value.Moniker;
				
                if (Equals(Ear, Ear.Left) || Equals(Ear, Ear.Right))
                {
                    // For a left or right ear from a TympStar Pro, an Allegro or an unknown
                    // device, the first character of the ear's string form is appended after " -
                    // ".
                    if (Equals(originalDeviceProperty.Value, TympanometerTypes.TympStarPro) || Equals(originalDeviceProperty.Value, null) || Equals(OriginalDevice, TympanometerTypes.Allegro))
                        reflexDeflectionStringProperty.Value += " - " + Ear.ToString().Substring(0, 1);
                }
                // When no chart was selected by a mark, the last chart becomes the selection.
                SelectedChart = SelectedChart ?? ViewModels.Last();
            }
        }

        /// <summary>
        ///  Sets the reflex view model for the thresholdTest.  
        /// </summary>
        private void SetReflexViewModel(int reflexIndex, ref ReflexThresholdTympanometry thresholdTest, DoubleRange yRange, TympanometerTypes originatingDevice)
        {
            var yMin = yRange.Minimum;
            // Negates and swaps the ends so the range stays ordered: -0.5 to 1.5 becomes -1.5 to
            // 0.5.
            var invertedRange = new DoubleRange(yRange.Maximum * -1, yMin * -1);
            // Position 0, 1 or 2 updates chart 1, 2 or 3 with DisplayReflexes at the same
            // position; any other index changes nothing.
            if (reflexIndex == 0)
            {
                // Only Allegro data with downward polarity is drawn on the inverted range with the
                // flag set to true; every other case gets the ordered range unchanged.
                if (Equals(originatingDevice, TympanometerTypes.Allegro) && Equals(ReflexPolarityDisplayOption, ReflexPolarityOption.Downward))
                {
                    ReflexChartViewModel1.UpdateData(DisplayReflexes[0], invertedRange, true);
                    // The inverted range is disposed right after the chart update that used it.
                    invertedRange.Dispose();
                }
                else
                    ReflexChartViewModel1.UpdateData(DisplayReflexes[0], yRange);
            }

            if (reflexIndex == 1)
            {
                if (Equals(originatingDevice, TympanometerTypes.Allegro) && Equals(ReflexPolarityDisplayOption, ReflexPolarityOption.Downward))
                {
                    ReflexChartViewModel2.UpdateData(DisplayReflexes[1], invertedRange, true);
                    invertedRange.Dispose();
                }
                else
                    ReflexChartViewModel2.UpdateData(DisplayReflexes[1], yRange);
            }
 
            if (reflexIndex == 2)
            {
                if (Equals(originatingDevice, TympanometerTypes.Allegro) && Equals(ReflexPolarityDisplayOption, ReflexPolarityOption.Downward))
                {
                    ReflexChartViewModel3.UpdateData(DisplayReflexes[2], invertedRange, true);
                    invertedRange.Dispose();
                }
                else
                    ReflexChartViewModel3.UpdateData(DisplayReflexes[2], yRange);
            }          
        }

        /// <summary>
        /// Refreshes one reflex. After the base update, it redraws the chart whose position matches
        /// that reflex in DisplayReflexes.
        /// </summary>
        public override void UpdateData(ReflexThresholdTympanometry threshold)
        {
            base.UpdateData(threshold);
            // determine if the current test exists in the list
            IsTestFound = true;

            // update the map with the matching results
            var index = DisplayReflexes.IndexOf(threshold);
            // A reflex that is not in the current window has index -1 and updates no chart; the
            // upper bound keeps the index within ViewModels.
            if (index >= 0 && index <= ViewModels.Count - 1)
            {
                // Passes no range, and false for the flag that SetReflexViewModel sets to true
                // only together with an inverted range.
                ViewModels[index].UpdateData(threshold, null, false);
            }
        }

        /// <summary>
        /// Fills placeholders when no growth test sits at DisplayIndex: tone 1000 Hz ipsilateral,
        /// seek off, TympStar Pro, admittance Y and zero pressure. The ear and probe tone come from
        /// the configuration.
        /// </summary>
        public override void UpdateNoMatchingData()
        {
            isTestedProperty.Value = false;
            IsTestFound = false;
            earProperty.Value = configuration.Layout;
            probeToneProperty.Value = configuration.ProbeTone;
            stimulusProperty.Value = Stimulus.Tone1000Hz;
            stimulusEarProperty.Value = StimulusEarStatus.Ipsilateral;
            thresholdSeekProperty.Value = OnOff.Off;
            originalDeviceProperty.Value = TympanometerTypes.TympStarPro;
            IntensityOrDeflection = Resources.dBHLPhrase;
            immittanceProperty.Value = AdmittanceStatus.Y;
            reflexDeflectionStringProperty.Value = Resources.NoDataPhrase;
            // The field is overwritten without a second notification, so reads return the no-data
            // phrase while the last raised change was for the dB HL phrase.
            intensityOrDeflection = Resources.NoDataPhrase;
            pressureProperty.Value = new Pressure(0);
            base.UpdateNoMatchingData();
        }

        /// <summary>
        /// Turns a property lambda into its name through TypeUtil; used to build the static name
        /// fields.
        /// </summary>
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<GrowthDataViewModelRpt, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Stops reacting to configuration changes first, then disposes the holder, each non-null
        /// chart and the property factory before the base class.
        /// </summary>
        public override void Dispose()
        {
            // Unsubscribing first keeps a configuration change from starting a reload while the
            // charts are being disposed.
            reflexGraphConfigurationHolder.Principal.PropertyChanged -= Principal_PropertyChanged;
            if (reflexGraphConfigurationHolder != null) reflexGraphConfigurationHolder.Dispose();
            if (ViewModels.Count > 0)
            {
                foreach (var vm in ViewModels)
                {
                    if (vm != null)
                            vm.Dispose();
                }

                // Clearing the list after disposal leaves no disposed charts reachable through
                // ViewModels.
                ViewModels.Clear();
            }
            if (propertyFactory != null) propertyFactory.Dispose();
            base.Dispose();
        }

        #endregion
    }
}
