using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    /// <summary>
    /// Table of one ear's threshold or decay results for either the ipsi or the contra stimulus;
    /// the type argument picks threshold or decay.
    /// </summary>
    public class ReflexTableViewModel<TReflexTympanometry> : ViewModel, IReflexTableViewModel<TReflexTympanometry>
        where TReflexTympanometry : ReflexTympanometry
    {
        #region PropertyNames

        public static readonly string TestsPropertyName = GetPropertyName(p => p.Tests);
        public static readonly string ShowAllRowsPropertyName = GetPropertyName(p => p.ShowAllRows);
        public static readonly string ShowTableLabelsPropertyName = GetPropertyName(p => p.ShowTableLabels);
        public static readonly string ShowReflexTypeNamePropertyName = GetPropertyName(p => p.ShowReflexTypeName);
        public static readonly string ShowThresholdSeekPropertyName = GetPropertyName(p => p.ShowThresholdSeek);
        public static readonly string ReflexDataPropertyName = GetPropertyName(p => p.ReflexData);

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ReflexTableViewModel<TReflexTympanometry>, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region AuxilaryTypes

        /// <summary>
        /// The type of the reflex - either Threshold or Decay
        /// </summary>
        private enum ReflexType
        {
            Threshold,
            Decay
        }

        #endregion

        #region Fields

        private readonly PrincipalHolder<ReflexTableConfiguration> configurationHolder;
        private readonly Property<Dictionary<Stimulus, DiagnosticReflexResult>> testsProperty;
        private readonly Property<bool> showAllRowsProperty;
	    private readonly Property<bool> showTableLabelsProperty;
        private readonly Property<bool> showReflexTypeNameProperty;
        private readonly Property<bool> showThresholdSeekProperty;
        private readonly Property<List<ReflexSummaryData>> reflexDataProperty;

	    private readonly ReflexType reflexType;
        
        /// <summary>
        /// Defines if the ViewModel should represent an IPSI reflex or a CONTRA reflex
        /// </summary>
        private readonly bool isIpsi;
        /// <summary>
        /// Set only while loading data; true when a contra test was measured on the probe side.
        /// </summary>
        private bool isContralateralWithProbe;
        private TympanometerTypes deviceType;
        private readonly PropertyFactory<ReflexTableViewModel<TReflexTympanometry>> propertyFactory;

        /// <summary>
        /// Row count the table is padded to.
        /// </summary>
        private const int MaximumDisplayedStimuli = 5;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflexTableViewModel{TReflexTympanometry}"/> class.
        /// </summary>
        /// <param name="configuration">reflex table configuration</param>
        /// <param name="dataProvider">data provider</param>
        /// <param name="isIpsiViewModel">if set to <c>true</c> this view model represents an ipsilateral result; otherwise it represents a contralateral result</param>
        public ReflexTableViewModel(ReflexTableConfiguration configuration, IDataProvider dataProvider, bool isIpsiViewModel)
        {
            isIpsi = isIpsiViewModel;

            // Principal...
            configurationHolder = new PrincipalHolder<ReflexTableConfiguration>(configuration);
            // Ear reads Layout, so a layout change must announce Ear.
            configurationHolder.Add(p => p.Layout,
                (c, d) => RaisePropertyChangedEvent(GetPropertyName(p => p.Ear)));
            // Any configuration change recomputes the visibility flags. Dispose removes this
            // handler.
            configurationHolder.Principal.PropertyChanged += PrincipalOnPropertyChanged;

            // Any other type argument leaves the enum default, Threshold.
            if (typeof(TReflexTympanometry) == typeof(DecayTympanometry))
            {
                reflexType = ReflexType.Decay;
            }

            if (typeof(TReflexTympanometry) == typeof(ReflexThresholdTympanometry))
            {
                reflexType = ReflexType.Threshold;
            }

            propertyFactory = new PropertyFactory<ReflexTableViewModel<TReflexTympanometry>>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(TestsPropertyName, out testsProperty, new Dictionary<Stimulus, DiagnosticReflexResult>());
            // Must match the rule in UpdateConfigurationProperties, which runs again at the end of
            // the constructor.
            propertyFactory.CreateProperty(ShowAllRowsPropertyName, out showAllRowsProperty, object.Equals(configurationHolder.Principal.ReflexTableRows, ReflexTableRows.ShowAll));
            propertyFactory.CreateProperty(ShowTableLabelsPropertyName, out showTableLabelsProperty);
            propertyFactory.CreateProperty(ShowReflexTypeNamePropertyName, out showReflexTypeNameProperty);
            propertyFactory.CreateProperty(ShowThresholdSeekPropertyName, out showThresholdSeekProperty);
            propertyFactory.CreateProperty(ReflexDataPropertyName, out reflexDataProperty, new List<ReflexSummaryData>());
            
            //Load the data if we have any
            List<TReflexTympanometry> reflexTests = FindReflexTests(configuration, dataProvider);
            UpdateData(reflexTests);
            UpdateConfigurationProperties();
        }

        #endregion

        #region Properties

        //Configuration

        /// <summary> 
        /// Gets the ear.
        /// </summary>
        public Ear Ear
        {
            get { return configurationHolder.Principal.Layout; }
        }

        /// <summary>
        /// Gets the color of the ear.
        /// </summary>
        public Ear EarColor
        {
            get { return CalculateEarColor(); }
        }

        /// <summary>
        /// Gets the name of the reflex type.
        /// </summary>
        public string ReflexTypeName
        {
            get
            {
                return reflexType == ReflexType.Decay
                    ? Properties.Resources.ReflexDecayPhrase
                    : Properties.Resources.ReflexThresholdPhrase;
            }
        }

        // Properties for testProperty
        public Dictionary<Stimulus, DiagnosticReflexResult> Tests
        {
            get { return testsProperty.Value; }
        }

        /// <summary>
        /// Gets the amplitude label.
        /// </summary>
        public string AmplitudeLabel
        {
            get
            {
                // ml is used only for a TympStar device with a 226 Hz probe; every other case is
                // mmho.
                if (Equals(deviceType, TympanometerTypes.TympStar) &&
                Equals(ProbeTone.Hz226, configurationHolder.Principal.ProbeTone))
                {
                    return Unit.Ml.ToString();
                }

                return Unit.Mmho.ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating if all rows are shown.
        /// </summary>
        public bool ShowAllRows
        {
            get { return showAllRowsProperty.Value; }
        }

        /// <summary>
        /// Gets a value indicating if the table labels are shown.
        /// </summary>
        public bool ShowTableLabels
        {
            get { return showTableLabelsProperty.Value; }
        }

        /// <summary>
        /// Gets a value indicating if reflext name is shown.
        /// </summary>
        public bool ShowReflexTypeName
        {
            get { return showReflexTypeNameProperty.Value; }
        }

        /// <summary>
        /// Gets a value indicating if should display Timing column.
        /// </summary>
        public bool ShowTiming
        {
            get { return Equals(reflexType, ReflexType.Decay); }
        }

        /// <summary>
        /// Gets a value indicating if the ShowThresholdSeek key operation is displayed.
        /// </summary>
        public bool ShowThresholdSeek
        {
            get
            {
                // Only threshold tables show it, and only when the type name is shown.
                return Equals(reflexType, ReflexType.Threshold) && ShowReflexTypeName;
            }
        }

        /// <summary>
        /// Gets an initial for ear.
        /// </summary>
        public string EarInitial
        {
            get { return Ear.GetInitial(configurationHolder.Principal.Layout); }
        }

        /// <summary>
        /// Gets the name of the stimulus ear.
        /// </summary>
        public string StimulusEarName
        {
            get
            {
                return isIpsi ? Properties.Resources.IpsilateralPhrase : Properties.Resources.ContralateralPhrase;
            }
        }

        /// <summary>
        /// Gets the reflex data.
        /// </summary>
        public List<ReflexSummaryData> ReflexData
        {
            get { return reflexDataProperty.Value; }
        }

        #endregion
        
        #region Methods
        
        private void PrincipalOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateConfigurationProperties();
        }

        private void UpdateConfigurationProperties()
        {
            // Number of rows
            showAllRowsProperty.Value = object.Equals(configurationHolder.Principal.ReflexTableRows, ReflexTableRows.ShowAll);

            // Table label visibility
            showTableLabelsProperty.Value = CalculateShowTableLabelsValue();

            // Reflex type name visibility
            showReflexTypeNameProperty.Value = isIpsi || configurationHolder.Principal.StimulusEarOption.Equals(StimulusEarOption.Contra);
        }

        private bool CalculateShowTableLabelsValue()
        {
            // Ipsi shows labels for the Ipsi or Both option. Contra shows them for the Contra
            // option or a vertical ipsi/contra layout.
            return isIpsi &&
                   configurationHolder.Principal.StimulusEarOption.EqualsOneOf(StimulusEarOption.Ipsi,
                       StimulusEarOption.Both)
                         ||
                         (!isIpsi && 
                          (configurationHolder.Principal.StimulusEarOption.Equals(StimulusEarOption.Contra) ||
                           configurationHolder.Principal.ReflexIpsiContraLayout.Equals(ReflexIpsiContraLayout.Vertical)));
        }

        private Ear CalculateEarColor()
        {
            // Ipsi results and contra results measured on the probe side use the layout ear's
            // colour; other contra results use the opposite ear.
            return isIpsi || isContralateralWithProbe
                ? configurationHolder.Principal.Layout
                : configurationHolder.Principal.Layout.GetOtherEar();
        }

        #region Load Reflex Tests

        /// <summary>
        /// Finds the reflex tests.
        /// </summary>
        private List<TReflexTympanometry> FindReflexTests(IReflexTableConfiguration configuration, IDataProvider dataProvider)
        {
            var reflexTests = new List<TReflexTympanometry>();

            // Without a session the table still gets five blank stimulus rows.
            if (dataProvider.Session == null)
            {
                return reflexTests;
            }

            if (Equals(reflexType, ReflexType.Threshold))
            {
                FindReflexThresholdTests(configuration, dataProvider, reflexTests);
            }

            if (Equals(reflexType, ReflexType.Decay))
            {
                FindReflexDecayTests(configuration, dataProvider, reflexTests);
            }

            return reflexTests;
        }

        /// <summary>
        /// Finds the reflex threshold tests.
        /// </summary>
        /// <param name="configuration">reflex table configuration</param>
        /// <param name="dataProvider">data provider</param>
        /// <param name="reflexTests">list of reflex tests</param>
        private void FindReflexThresholdTests(IReflexTableConfiguration configuration, IDataProvider dataProvider, ICollection<TReflexTympanometry> reflexTests)
        {
            // Only tests for this layout ear and the configured probe tone are used.
            List<ReflexGrowthTympanometry> reflexGrowths =
                dataProvider.Session.FindTests<ReflexGrowthTympanometry>(x => Equals(x.Ear, Ear) &&
                                                                          Equals(x.ProbeTone, configuration.ProbeTone));

            foreach (ReflexGrowthTympanometry reflexGrowth in reflexGrowths)
            {
                // A marked reflex of the table's type wins. Otherwise the reflex whose first trace
                // has the highest intensity is taken, which is dropped if it is of another type.
                // A reflex with no traces ranks below every reflex with one.
                TReflexTympanometry reflexTest =
                    reflexGrowth.Reflexes.FirstOrDefault(x => x.Marked && x as TReflexTympanometry != null) as
                        TReflexTympanometry ??
                    reflexGrowth.Reflexes.OrderByDescending(x => x.Traces.Select(t => t.Intensity).FirstOrDefault()).FirstOrDefault() as TReflexTympanometry;

                if (reflexTest != null)
                {
                    reflexTests.Add(reflexTest);
                }
            }
        }

        /// <summary>
        /// Finds the reflex dacay tests.
        /// </summary>
        /// <param name="configuration">reflex table configuration</param>
        /// <param name="dataProvider">data provider</param>
        /// <param name="reflexTests">list of reflex tests</param>
        private void FindReflexDecayTests(IReflexTableConfiguration configuration, IDataProvider dataProvider, ICollection<TReflexTympanometry> reflexTests)
        {
            List<DecayTympanometry> decays =
                dataProvider.Session.FindTests<DecayTympanometry>(x => Equals(x.Ear, Ear) &&
                                                                       Equals(x.ProbeTone, configuration.ProbeTone));

            foreach (DecayTympanometry decay in decays)
            {
                // This runs only when the type argument is DecayTympanometry, so the cast always
                // succeeds.
                reflexTests.Add(decay as TReflexTympanometry);
            }
        }

        #endregion

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="reflexTests">The reflex tests.</param>
        private void UpdateData(List<TReflexTympanometry> reflexTests)
        {
            testsProperty.Value.Clear();
            // With no tests the device falls back to TympStarPro, so the amplitude label shows
            // mmho.
            deviceType = TympanometerTypes.TympStarPro;
            reflexDataProperty.Value.Clear();

            if (reflexTests != null && reflexTests.Any())
            {
                foreach (TReflexTympanometry reflexTest in SelectReflexTests(reflexTests))
                {
                    // Dictionary.Add throws on a duplicate key, so removing first lets the last
                    // test for an activator win.
                    testsProperty.Value.Remove(reflexTest.Activator);
                    testsProperty.Value.Add(reflexTest.Activator, new DiagnosticReflexResult(reflexTest));
                    // The device type and the probe-side flag come from the last selected test
                    // only.
                    deviceType = reflexTest.OriginatingDevice;
                    isContralateralWithProbe = !isIpsi && Equals(reflexTest.ContralateralEarSide, ContralateralEarSide.Probe);

                    ReflexSummaryData reflexData = Equals(reflexType, ReflexType.Threshold) ? new ReflexSummaryData(reflexTest as ReflexThresholdTympanometry) : new ReflexSummaryData(reflexTest as DecayTympanometry);
                    reflexDataProperty.Value.Add(reflexData);
                }
            }

            // Data rows are sorted before padding, so blank rows always come after them.
            reflexDataProperty.Value.Sort();

            // Add blank records with stimulus levels to grow the table to 5 records
            AddEmptyStimuliRecords();

            // The dictionary is changed in place, not replaced, so the change is announced by
            // hand.
            RaisePropertyChangedEvent(new PropertyChangedEventArgs(TestsPropertyName));
        }

        /// <summary>
        /// Adds the empty stimuli records to the list.
        /// </summary>
        private void AddEmptyStimuliRecords()
        {
            List<Stimulus> expectedStimuli;

            switch (reflexType)
            {
                case ReflexType.Decay:
                    // The copy keeps the Remove below from changing the shared static list.
                    expectedStimuli = new List<Stimulus>(Stimulus.DecayValuesInRankOrder); // Clone
                    // A 226 Hz probe drops the 250 Hz tone from the blank rows; any other probe
                    // tone drops 500 Hz.
                    expectedStimuli.Remove(RemoveUnusedStimulusLevel());
                    break;
                default:
                    expectedStimuli = new List<Stimulus>(Stimulus.ThresholdValuesInRankOrder); // Clone
                    break;
            }

            int index = 0;
            // Pads until five rows exist, walking the expected stimuli in rank order and skipping
            // any stimulus already shown. With 500 Hz and 1000 Hz measured, three blank rows
            // follow for the first three unused stimuli. Five or more data rows add nothing.
            while (reflexDataProperty.Value.Count < MaximumDisplayedStimuli)
            {
                var stimulusToAdd = expectedStimuli[index];

                var stimulusToCheck = reflexDataProperty.Value.FirstOrDefault(x => Equals(x.Stimulus, stimulusToAdd));
                if (stimulusToCheck == null)
                {
                    reflexDataProperty.Value.Add(new ReflexSummaryData() { Stimulus = stimulusToAdd });
                }

                index++;
            }
        }

        private Stimulus RemoveUnusedStimulusLevel()
        {
            return configurationHolder.Principal.ProbeTone.Equals(ProbeTone.Hz226) ? Stimulus.Tone250Hz : Stimulus.Tone500Hz;
        }

        /// <summary>
        /// Selects the ipsi or contrateral reflex tests
        /// </summary>
        /// <param name="reflexTests">reflex tests</param>
        /// <returns>list of reflex tests</returns>
        private IEnumerable<TReflexTympanometry> SelectReflexTests(List<TReflexTympanometry> reflexTests)
        {
            if (isIpsi)
            {
                // Ipsi takes Ipsilateral and IpsilateralNone. Contra takes every other status, so
                // each test lands in exactly one of the two tables.
                return reflexTests.FindAll(x => Equals(x.StimulusEarStatus, StimulusEarStatus.Ipsilateral) ||
                                                Equals(x.StimulusEarStatus, StimulusEarStatus.IpsilateralNone));
            }

            return reflexTests.FindAll(x => 
                                            !Equals(x.StimulusEarStatus, StimulusEarStatus.Ipsilateral) &&
                                            !Equals(x.StimulusEarStatus, StimulusEarStatus.IpsilateralNone));
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Releases resources which have been added to the view model
        /// </summary>
        public override void Dispose()
        {
            // The handler is removed before the holder is disposed, so no update reaches a
            // disposed view model.
            base.Dispose();

            propertyFactory.Dispose();

            configurationHolder.Principal.PropertyChanged -= PrincipalOnPropertyChanged;
            configurationHolder.Dispose();

            testsProperty.Value?.Clear();
            ReflexData?.Clear();
        }

        #endregion
    }
}
