/*
 * Builds the data behind a standard audiogram chart: axis ranges and tick sets from the configured
 * format, overlay data (a speech banana polygon, phoneme labels, fixed image markers and stacked
 * hearing-loss bands), and masking-grid and PTA/SII child view models for one ear or, in the
 * combined layout, for both. The constructor wires handlers to configuration, session and
 * data-provider events, and most handlers end by raising a change for DummyTrigger as a general
 * refresh signal. LoadOverlays rebuilds overlay data from whichever audiometry configuration the
 * provider exposes. Dispose undoes the same subscriptions using the same branch tests and disposes
 * the child view models.
 */
using Ixtador.Audiogram.Helpers;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;
using ValbeLia.IxtadorSuiteCore.Graphing;
using ValbeLia.IxtadorSuiteCore.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Telerik.Charting;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Source.Domain.Audiometry.ModelEntities;
using DoubleRange = ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities.DoubleRange;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    public class StandardAudiogramViewModel : ViewModel
    {
        private bool isCounselMode;
        private bool isCombined;
        private Ear ear;
        private List<XyPair> speechBananaData;
        private List<ScatterDataPoint> phonemesData;
        private Visibility graphVisibility;
        private bool showChart;
        /// <summary>
        /// Nothing in this class assigns this field; the handlers raise a change notification under
        /// the DummyTrigger name without changing the value, so anything listening for that name is
        /// told to refresh.
        /// </summary>
        private bool dummyTrigger;

        /// <summary>
        /// Order matters here: XAxisRange and YAxisRange are set before the child view models,
        /// which receive XAxisRange, and before LoadOverlays, which reads both ranges when building
        /// bands. The configuration and dataProvider arguments are checked by ArgumentUtil before
        /// any use.
        /// </summary>
        public StandardAudiogramViewModel(AudiogramConfiguration configuration, IDataProvider dataProvider, bool designMode = false)
        {
            DataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");
            ConfigurationHolder = new PrincipalHolder<AudiogramConfiguration>(ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration"));
            DesignMode = designMode;

            // Ear is assigned before MyPropertyChanged is subscribed, so OnMyPropertyChanged does
            // not run here while the child view models are still null.
            Ear = configuration.AudiogramLayout;
            XAxisRange = AudiogramChartAxisRanges.XAxisRange(configuration.AudiogramFormat);
            YAxisRange = AudiogramChartAxisRanges.YAxisRange(configuration.AudiogramFormat);
            // This holder starts with the provider's current session;
            // OnSessionHolderPropertyChanged later replaces its Principal.
            SessionHolder = new PrincipalHolder<IxtadorCore.Domain.ModelEntities.Session>() { Principal = dataProvider.Session };

            // Consultation
            isCounselMode = configuration.ShowOverlays;

            // Audiogram  Graph
            graphVisibility = configuration.AudiogramOptions.AudiogramGraph.IsSelected ?
                Visibility.Visible : Visibility.Collapsed;

            // Overlays
            ImagesData = CreateImageList();

            // Ear
            IsCombined = Equals(Ear, Ear.Both);

            // When the layout is Both, the primary panels show Right and the secondary panels,
            // created only in that case, show Left.
            MaskingGridViewModel = new MaskingGridViewModel(isCombined ? Ear.Right : Ear,
                configuration, SessionHolder, XAxisRange, designMode);
            PtaSiiViewModel = new PtaSiiViewModel(isCombined ? Ear.Right : Ear, configuration,
                SessionHolder, designMode);

            if (isCombined)
            {
                MaskingGridSecondaryViewModel = new MaskingGridViewModel(Ear.Left, configuration,
                    SessionHolder, XAxisRange, designMode);
                PtaSiiSecondaryViewModel = new PtaSiiViewModel(Ear.Left, configuration, SessionHolder,
                    designMode);
            }

            // The handler still filters on the property name itself, so it only acts on
            // AudiogramLayout changes.
            ConfigurationHolder.Add(p => p.AudiogramLayout, ConfigurationLayoutChanged);
            ConfigurationHolder.Principal.AudiogramOptions.AudiogramGraph.PropertyChanged +=
                OnAudiogramGraphPropertyChanged;

            // Initialize consultation mode.
            if (designMode && !configuration.ShowOverlays)
            { configuration.ShowOverlays = true; }

            // Recalculate the chart when the session is updated.
            if (SessionHolder.Principal != null)
            { SessionHolder.Principal.SessionUpdateComplete += OnSessionUpdateComplete; }

            // Outside design mode with a provider holder present, session swaps are observed on
            // the provider; otherwise on this view model's own SessionHolder. Dispose repeats this
            // test to unsubscribe from the same source.
            if (!designMode && DataProvider.SessionHolder != null)
            { DataProvider.SessionHolder.PropertyChanged += OnSessionHolderPropertyChanged; }
            else { SessionHolder.PropertyChanged += OnSessionHolderPropertyChanged; }

            // The report configuration and, for a suite provider, the suite configuration share
            // one handler, which ignores all properties except the audiometry configuration.
            DataProvider.ReportDataProvider.ReportConfiguration.PropertyChanged += OnConfigurationPropertyChanged;
            var dataProviderAdapter = dataProvider as ISuiteDataProvider;
            if (dataProviderAdapter != null)
            { dataProviderAdapter.Config.PropertyChanged += OnConfigurationPropertyChanged; }

            // Subscribed last so property assignments made above do not trigger child updates
            // before construction completes.
            MyPropertyChanged += OnMyPropertyChanged;
            LoadOverlays();
            // Overlays have just been loaded, and this notification prompts the first refresh.
            RaisePropertyChangedEvent("DummyTrigger");
        }

        public PrincipalHolder<IxtadorCore.Domain.ModelEntities.Session> SessionHolder { get; set; }
        public PrincipalHolder<AudiogramConfiguration> ConfigurationHolder { get; set; }

        public bool IsCombined
        {
            get { return isCombined; }
            set { SetProperty(ref isCombined, value); }
        }

        public AudiogramConfiguration AudiogramConfiguration
        {
            get { return ConfigurationHolder.Principal; }
        }

        public bool IsCounselMode
        {
            get { return isCounselMode; }
            // OnConsultationChanged runs only when SetProperty reports that the value actually
            // changed, which pushes the flag into the configuration's ShowOverlays.
            set { if (SetProperty(ref isCounselMode, value)) OnConsultationChanged(); }
        }

        public MaskingGridViewModel MaskingGridViewModel { get; }

        public MaskingGridViewModel MaskingGridSecondaryViewModel { get; }

        public PtaSiiViewModel PtaSiiViewModel { get; }

        public PtaSiiViewModel PtaSiiSecondaryViewModel { get; }

        public bool DesignMode { get; }

        public DoubleRange XAxisRange { get; }

        public DoubleRange YAxisRange { get; }

        /// <summary>
        /// LowFrequency and StandardFrequency share the low tick set, HighFrequency uses the high
        /// set, and any other format falls through to the full set.
        /// </summary>
        public IEnumerable<Hertz> PrimaryTicks
        {
            get
            {
                var audiogramFormat = ConfigurationHolder.Principal.AudiogramFormat;

                if (ObjectUtil.EqualsOneOf(audiogramFormat, AudiogramFormat.LowFrequency,
                    AudiogramFormat.StandardFrequency))
                { return FrequencyUtil.SortedPrimaryLowFrequencies; }

                return audiogramFormat.Equals(AudiogramFormat.HighFrequency) ?
                    FrequencyUtil.SortedPrimaryHighFrequencies : FrequencyUtil.SortedPrimaryFullFrequencies;
            }
        }

        /// <summary>
        /// Uses the same format mapping as PrimaryTicks, but selects the secondary tick sets.
        /// </summary>
        public IEnumerable<Hertz> SecondaryTicks
        {
            get
            {
                var audiogramFormat = ConfigurationHolder.Principal.AudiogramFormat;

                if (ObjectUtil.EqualsOneOf(audiogramFormat, AudiogramFormat.LowFrequency,
                    AudiogramFormat.StandardFrequency))
                { return FrequencyUtil.SortedSecondaryLowFrequencies; }

                return audiogramFormat.Equals(AudiogramFormat.HighFrequency) ?
                    FrequencyUtil.SortedSecondaryHighFrequencies : FrequencyUtil.SortedSecondaryFullFrequencies;
            }
        }

        public Ear Ear
        {
            get { return ear; }
            set { SetProperty(ref ear, value); }
        }

        public List<XyPair> SpeechBananaData
        {
            get { return speechBananaData; }
            set { SetProperty(ref speechBananaData, value); }
        }

        /// <summary>
        /// Built once in the constructor and never rebuilt, because image positions do not depend
        /// on configuration.
        /// </summary>
        public List<ImagePoint> ImagesData { get; }

        public List<ScatterDataPoint> PhonemesData
        {
            get { return phonemesData; }
            set { SetProperty(ref phonemesData, value); }
        }

        /// <summary>
        /// Replaced with fresh lists on every LoadOverlays; the private setter raises no
        /// notification, so the DummyTrigger change raised after LoadOverlays is what signals the
        /// new lists.
        /// </summary>
        public List<CenteredTextAnnotationViewModel> CenteredTextAnnotationViewModels { get; private set; }

        public List<HearingLossBandViewModel> HearingLossBands { get; private set; }

        public AudiogramFormat AudiogramFormat
        {
            get { return AudiogramConfiguration.AudiogramFormat; }
        }

        public Visibility GraphVisibility
        {
            get { return graphVisibility; }
            set { SetProperty(ref graphVisibility, value); }
        }

        public bool ShowChart
        {
            get { return showChart; }
            set { SetProperty(ref showChart, value); }
        }

        public bool DummyTrigger
        {
            get { return dummyTrigger; }
            set { SetProperty(ref dummyTrigger, value); }
        }

        public IDataProvider DataProvider { get; }

        /// <summary>
        /// Only a suite provider carries these four flags; with any other provider the method
        /// returns without touching the overlay selections or raising a refresh.
        /// </summary>
        public void UpdateOverlays()
        {
            var dataProvider = DataProvider as ISuiteDataProvider;

            if (dataProvider == null)
            { return; }

            var audiometryConfig = dataProvider.Config.AudiometryConfiguration;

            AudiogramConfiguration.AudiogramOverlayOptions.Letters.IsSelected =
                audiometryConfig.ShowPhonemesOverlay;
            AudiogramConfiguration.AudiogramOverlayOptions.CommonSounds.IsSelected =
                audiometryConfig.ShowImagesOverlay;
            AudiogramConfiguration.AudiogramOverlayOptions.SeverityLevels.IsSelected =
                audiometryConfig.ShowHearingLossOverlay;
            AudiogramConfiguration.AudiogramOverlayOptions.SpeechBanana.IsSelected =
                audiometryConfig.ShowSpeechBananaOverlay;

            RaisePropertyChangedEvent("DummyTrigger");
        }

        /// <summary>
        /// Adds no data of its own; it raises the same refresh signal the event handlers use.
        /// </summary>
        public void UpdateData()
        {
            RaisePropertyChangedEvent("DummyTrigger");
        }

        public bool IsChanged()
        {
            return AudiogramConfiguration.IsChanged();
        }

        public void ResetIsChanged()
        {
            AudiogramConfiguration.ResetIsChanged();
        }

        /// <summary>
        /// Unsubscribes everything the constructor subscribed after the base dispose. The secondary
        /// children exist only in the combined layout, hence the null-conditional calls.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            DataProvider.ReportDataProvider.ReportConfiguration.PropertyChanged -= OnConfigurationPropertyChanged;
            var dataProviderAdapter = DataProvider as ISuiteDataProvider;
            if (dataProviderAdapter != null)
            { dataProviderAdapter.Config.PropertyChanged -= OnConfigurationPropertyChanged; }

            // DesignMode holds the constructor's designMode argument, so this branch matches the
            // one chosen at subscription time as long as the provider's SessionHolder has not
            // changed between construction and disposal.
            if (!DesignMode && DataProvider.SessionHolder != null)
            { DataProvider.SessionHolder.PropertyChanged -= OnSessionHolderPropertyChanged; }
            else { SessionHolder.PropertyChanged -= OnSessionHolderPropertyChanged; }

            if (SessionHolder.Principal != null)
            { SessionHolder.Principal.SessionUpdateComplete -= OnSessionUpdateComplete; }

            ConfigurationHolder.Principal.AudiogramOptions.AudiogramGraph.PropertyChanged -=
                OnAudiogramGraphPropertyChanged;
            ConfigurationHolder.Dispose();
            SessionHolder.Dispose();
            PtaSiiViewModel?.Dispose();
            PtaSiiSecondaryViewModel?.Dispose();
            MaskingGridViewModel?.Dispose();
            MaskingGridSecondaryViewModel?.Dispose();
        }

        /// <summary>
        /// Reacts to this view model's own property changes by name. For Ear, Both maps to Right
        /// for the primary panels. For example, Ear Left gives Left to the primary panels and Right
        /// to any secondary panels.
        /// </summary>
        private void OnMyPropertyChanged(string propertyName)
        {
            if (Equals(propertyName, "Ear"))
            {
                var primaryEar = Equals(Ear, Ear.Both) ? Ear.Right : Ear;
                MaskingGridViewModel.Ear = primaryEar;
                MaskingGridViewModel.UpdateData();
                PtaSiiViewModel.Ear = primaryEar;
                PtaSiiViewModel.UpdateData();

                // The secondary panels take the opposite ear of the primary panels. As in the
                // constructor, the primary panels receive Right when Ear is Both.
                if (MaskingGridSecondaryViewModel != null)
                {
                    MaskingGridSecondaryViewModel.Ear = EarUtil.GetOtherEar(primaryEar);
                    MaskingGridSecondaryViewModel.UpdateData();
                }
                if (PtaSiiSecondaryViewModel != null)
                {
                    PtaSiiSecondaryViewModel.Ear = EarUtil.GetOtherEar(primaryEar);
                    PtaSiiSecondaryViewModel.UpdateData();
                }
            }
            // A ShowChart change does not change any ear. It asks every existing child panel to
            // reload its data.
            if (Equals(propertyName, "ShowChart"))
            {
                MaskingGridViewModel.UpdateData();
                PtaSiiViewModel.UpdateData();
                MaskingGridSecondaryViewModel?.UpdateData();
                PtaSiiSecondaryViewModel?.UpdateData();
            }
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both subscribed configuration sources fire for many properties; only a change to the
            // audiometry configuration affects overlays.
            if (!Equals(e.PropertyName, ConfigurationCore.AudiometryConfigurationPropertyName)) { return; }
            LoadOverlays();
            RaisePropertyChangedEvent("DummyTrigger");
        }

        /// <summary>
        /// Keeps the configuration's ShowOverlays flag in step with the counsel-mode toggle, then
        /// refreshes.
        /// </summary>
        private void OnConsultationChanged()
        {
            // Overlays Enabled
            AudiogramConfiguration.ShowOverlays = IsCounselMode;
            RaisePropertyChangedEvent("DummyTrigger");
        }

        private void OnSessionUpdateComplete()
        {
            // Refresh the chart visualization.
            RaisePropertyChangedEvent("DummyTrigger");
        }

        /// <summary>
        /// The old session is unsubscribed before Principal is replaced; otherwise it would keep
        /// calling OnSessionUpdateComplete after the swap. The new principal comes from the
        /// provider's holder when one exists, else from the provider's Session.
        /// </summary>
        private void OnSessionHolderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unsubscribe from the current session.
            if (SessionHolder.Principal != null)
            { SessionHolder.Principal.SessionUpdateComplete -= OnSessionUpdateComplete; }

            SessionHolder.Principal = DataProvider.SessionHolder != null ?
                DataProvider.SessionHolder.Principal : DataProvider.Session;

            // Subscribe to the new session
            if (SessionHolder.Principal != null)
            { SessionHolder.Principal.SessionUpdateComplete += OnSessionUpdateComplete; }

            // Refresh the chart visualization.
            RaisePropertyChangedEvent("DummyTrigger");
        }

        /// <summary>
        /// Ear is updated first so OnMyPropertyChanged retargets the child panels; IsCombined then
        /// follows from whether the new layout is Both.
        /// </summary>
        private void ConfigurationLayoutChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AudiogramConfiguration.AudiogramLayoutPropertyName)
            {
                Ear = ConfigurationHolder.Principal.AudiogramLayout;
                IsCombined = Equals(Ear, Ear.Both);
            }
        }

        /// <summary>
        /// Mirrors the graph option's IsSelected into GraphVisibility; a deselected graph is
        /// Collapsed, not Hidden, so it takes no space.
        /// </summary>
        private void OnAudiogramGraphPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GraphVisibility = ConfigurationHolder.Principal.AudiogramOptions.AudiogramGraph.IsSelected ?
                Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A suite provider supplies its audiometry configuration; any other provider falls back to
        /// the report configuration, and both are read through IAudiometryConfigurationBase.
        /// </summary>
        private void LoadOverlays()
        {
            var dataProvider = DataProvider as ISuiteDataProvider;

            IAudiometryConfigurationBase audiometryConfig;

            if (dataProvider != null)
            { audiometryConfig = dataProvider.Config.AudiometryConfiguration; }
            else
            { audiometryConfig = DataProvider.ReportDataProvider.ReportConfiguration; }

            SpeechBananaData = GetSpeechBananaData(audiometryConfig);
            PhonemesData = GetPhonemesDataPoints(audiometryConfig);
            CreateHearingLossBands(audiometryConfig);
        }

        /// <summary>
        /// The positions are fixed and independent of configuration. Each image must exist at its
        /// pack path in the RalvoVex assembly.
        /// </summary>
        private static List<ImagePoint> CreateImageList()
        {
            // Each point is a chart position, frequency first and level second, such as 250 and 80
            // for the piano image.
            return new List<ImagePoint>
            {
                new ImagePoint(175, 15, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/Faucet.png")),
                new ImagePoint(1500, -10, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/WindAndLeaves.png")),
                new ImagePoint(5000, -5, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/Bird.png")),
                new ImagePoint(3000, 20, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/LittleGirls.png")),
                new ImagePoint(2000, 30, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/AlarmClock.png")),
                new ImagePoint(1000, 35, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/Girls.png")),
                new ImagePoint(2500, 70, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/Dog.png")),
                new ImagePoint(250, 80, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/Piano.png")),
                new ImagePoint(250, 100, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/Lawnmower.png")),
                new ImagePoint(3000, 85, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/Telephone.png")),
                new ImagePoint(3000, 55, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/VacuumCleaner.png")),
                new ImagePoint(8000, 90, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/Motorcycle.png")),
                new ImagePoint(8000, 110, new Uri("pack://application:,,,/RalvoVex;component/Source/Resources/Images/Helicopter.png"))
            };
        }

        /// <summary>
        /// Produces a closed outline: the top edge by ascending frequency, then the bottom edge by
        /// descending frequency, then the first top-edge point in configuration order. With top
        /// points (250,20),(500,15) and bottom points (250,50),(500,45) the result is 250/20,
        /// 500/15, 500/45, 250/50, 250/20. An empty top edge yields an empty list even if bottom
        /// points exist.
        /// </summary>
        private static List<XyPair> GetSpeechBananaData(IAudiometryConfigurationBase audiometryConfig)
        {
            var topEdge = audiometryConfig.SpeechBananaTopEdgePoints.
                Select(speechBananaTopEdgePoint =>
                    new XyPair((double)speechBananaTopEdgePoint.Frequency, speechBananaTopEdgePoint.Intensity)).ToList();

            var bottomEdge = audiometryConfig.SpeechBananaBottomEdgePoints.Reverse().
                Select(speechBananaBottomEdgePoint => new XyPair((double)speechBananaBottomEdgePoint.Frequency,
                    speechBananaBottomEdgePoint.Intensity)).ToList();

            var speechBananaPoints = new List<XyPair>();

            if (topEdge.Any())
            {
                speechBananaPoints.AddRange(topEdge.OrderBy(x => x.X));
                speechBananaPoints.AddRange(bottomEdge.OrderByDescending(x => x.X));
                speechBananaPoints.Add(topEdge[0]);
            }

            return speechBananaPoints;
        }

        /// <summary>
        /// Bands are stacked in fixed severity order, Normal through Profound, whatever order the
        /// configuration lists them in. A missing category is skipped, so the next band starts
        /// where the previous present one ended. If a category appears twice, only its first entry
        /// is used. With no boundaries at all, both lists are left empty.
        /// </summary>
        private void CreateHearingLossBands(IAudiometryConfigurationBase audiometryConfig)
        {
            CenteredTextAnnotationViewModels = new List<CenteredTextAnnotationViewModel>();
            HearingLossBands = new List<HearingLossBandViewModel>();

            var hearingLossBoundaries = audiometryConfig.HearingLossBoundaries.ToList();
            if (!hearingLossBoundaries.Any()) { return; }

            var normalHearingConfig = hearingLossBoundaries.FirstOrDefault(x => 
                Equals(x.Category, HearingLossDegree.Normal));
            var slightHearingConfig = hearingLossBoundaries.FirstOrDefault(x => 
                Equals(x.Category, HearingLossDegree.Slight));
            var mildHearingConfig = hearingLossBoundaries.FirstOrDefault(x => 
                Equals(x.Category, HearingLossDegree.Mild));
            var moderateHearingConfig = hearingLossBoundaries.FirstOrDefault(x => 
                Equals(x.Category, HearingLossDegree.Moderate));
            var moderatelySevereHearingConfig = hearingLossBoundaries.FirstOrDefault(x => 
                Equals(x.Category, HearingLossDegree.ModeratelySevere));
            var severeHearingConfig = hearingLossBoundaries.FirstOrDefault(x => 
                Equals(x.Category, HearingLossDegree.Severe));
            var profoundHearingConfig = hearingLossBoundaries.FirstOrDefault(x => 
                Equals(x.Category, HearingLossDegree.Profound));

            // The first band starts at the chart's minimum level. For example, with a minimum of
            // -10, a Normal maximum of 15 and a Slight maximum of 25, the bands span -10 to 15 and
            // 15 to 25.
            double priorUpperBound = YAxisRange.Minimum;

            if (normalHearingConfig != null)
            {
                HearingLossBandViewModel hearingLossBandViewModel = new HearingLossBandViewModel { HearingLossDegree = HearingLossDegree.Normal };
                priorUpperBound = CreateHearingLossBand(hearingLossBandViewModel,
                    normalHearingConfig, priorUpperBound, HearingLossDegree.Normal.ToString());
            }

            if (slightHearingConfig != null)
            {
                HearingLossBandViewModel hearingLossBandViewModel = new HearingLossBandViewModel { HearingLossDegree = HearingLossDegree.Slight };
                priorUpperBound = CreateHearingLossBand(hearingLossBandViewModel,
                    slightHearingConfig, priorUpperBound, HearingLossDegree.Slight.ToString());
            }

            if (mildHearingConfig != null)
            {
                HearingLossBandViewModel hearingLossBandViewModel = new HearingLossBandViewModel { HearingLossDegree = HearingLossDegree.Mild };
                priorUpperBound = CreateHearingLossBand(hearingLossBandViewModel,
                    mildHearingConfig, priorUpperBound, HearingLossDegree.Mild.ToString());
            }

            if (moderateHearingConfig != null)
            {
                HearingLossBandViewModel hearingLossBandViewModel = new HearingLossBandViewModel { HearingLossDegree = HearingLossDegree.Moderate };
                priorUpperBound = CreateHearingLossBand(hearingLossBandViewModel,
                    moderateHearingConfig, priorUpperBound, HearingLossDegree.Moderate.ToString());
            }

            if (moderatelySevereHearingConfig != null)
            {
                HearingLossBandViewModel hearingLossBandViewModel = new HearingLossBandViewModel { HearingLossDegree = HearingLossDegree.ModeratelySevere };
                priorUpperBound = CreateHearingLossBand(hearingLossBandViewModel,
                    moderatelySevereHearingConfig, priorUpperBound, HearingLossDegree.ModeratelySevere.ToString());
            }

            if (severeHearingConfig != null)
            {
                HearingLossBandViewModel hearingLossBandViewModel = new HearingLossBandViewModel { HearingLossDegree = HearingLossDegree.Severe };
                priorUpperBound = CreateHearingLossBand(hearingLossBandViewModel,
                    severeHearingConfig, priorUpperBound, HearingLossDegree.Severe.ToString());
            }

            if (profoundHearingConfig != null)
            {
                HearingLossBandViewModel hearingLossBandViewModel = new HearingLossBandViewModel { HearingLossDegree = HearingLossDegree.Profound };
                // Nothing follows Profound, so its returned upper bound is not needed.
                CreateHearingLossBand(hearingLossBandViewModel,
                    profoundHearingConfig, priorUpperBound, HearingLossDegree.Profound.ToString());
            }
        }

        /// <summary>
        /// Despite their names, minY and maxY are the horizontal frequency limits, so each band
        /// spans the full chart width. A boundary equal to Decibel.MaximumValue is drawn up to the
        /// chart's maximum level instead. Returns the band's upper level so the caller can chain
        /// the next band from it.
        /// </summary>
        private double CreateHearingLossBand(HearingLossBandViewModel hearingLossBandViewModel, 
            IHearingLossBoundary hearingLossBoundary, double priorUpperBound, string text)
        {
            double minY = XAxisRange.Minimum;
            double maxY = XAxisRange.Maximum;
            double maximum = YAxisRange.Maximum;
            double currentUpperBound = Equals(Decibel.MaximumValue, hearingLossBoundary.Maximum) ?
                maximum : hearingLossBoundary.Maximum.Value;

            // Corners go bottom-left, bottom-right, top-right, top-left, giving a rectangle from
            // priorUpperBound to currentUpperBound.
            hearingLossBandViewModel.HearingLossBandData = new List<XyPair>
            {
                new XyPair(minY, priorUpperBound),
                new XyPair(maxY, priorUpperBound),
                new XyPair(maxY, currentUpperBound),
                new XyPair(minY, currentUpperBound),
            };

            CenteredTextAnnotationViewModels.Add(CreateCenteredTextAnnotationViewModel(minY,
                maxY, priorUpperBound, currentUpperBound, text));

            HearingLossBands.Add(hearingLossBandViewModel);
            return currentUpperBound;
        }

        private static CenteredTextAnnotationViewModel CreateCenteredTextAnnotationViewModel(double min, double max, 
            double priorUpperBound, double currentUpperBound, string text)
        {
            // The midpoint of the logarithms centres the label on a logarithmic frequency axis;
            // for 125 and 8000 it gives 1000, not the arithmetic 4062.5. Both bounds must be
            // positive for Math.Log to give a finite result.
            var xValue = Math.Exp((Math.Log(max) + Math.Log(min)) / 2);

            return new CenteredTextAnnotationViewModel
            {
                DataPoint = new ScatterDataPoint
                {
                    XValue = xValue,
                    YValue = (priorUpperBound + currentUpperBound) / 2 - 5
                },
                Message = text
            };
        }

        /// <summary>
        /// Creates one labelled point per configured phoneme at its frequency and intensity,
        /// keeping configuration order. With no phonemes it returns an empty list, never null.
        /// </summary>
        private static List<ScatterDataPoint> GetPhonemesDataPoints(IAudiometryConfigurationBase audiometryConfig)
        {
            List<ScatterDataPoint> phonemesDataPoints = new List<ScatterDataPoint>();
            var phonemePoints = audiometryConfig.PhonemePoints.ToList();

            if (!phonemePoints.Any())
            { return phonemesDataPoints; }

            foreach (var phonemePoint in phonemePoints)
            {
                var dataPoint = new ScatterDataPoint
                {
                    XValue = phonemePoint.Frequency,
                    YValue = phonemePoint.Intensity,
                    Label = phonemePoint.Phoneme
                };
                phonemesDataPoints.Add(dataPoint);
            }

            return phonemesDataPoints;
        }
    }
}
