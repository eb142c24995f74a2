/*
 * Drives one wide-band tympanometry user tab (index 1, 2 or 3) in a WPF view. It finds the
 * session's wide-band test for the configured ear and turns that tab's sub-test type into which
 * chart (WBT, absorbance, diff or standard tymp) and which detail panel are shown, along with
 * legend visibilities and captions. Six child chart and detail view models are created once in the
 * constructor; UpdateData refreshes them whenever session data, the display options,
 * normative-curve settings or the configured sub-test change. Every observable value is a Property
 * made by one PropertyFactory, so all properties must exist before UpdateData first runs. Dispose
 * detaches the handlers and disposes the holders and the factory.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand;
using ValbeLia.IxtadorSuiteCore.Views.WideBand;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;


namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand
{
    /// <summary>
    /// Defines the <see cref="WideBandUserViewModel" />
    /// </summary>
    public class WideBandUserViewModel : NotifyPropertyChanged, IDisposable
    {
        #region Public PropertyNames

        /// <summary>
        /// Defines the WBTChartViewModelPropertyName
        /// </summary>
        public static string WBTChartViewModelPropertyName = GetPropertyName((p) => p.WBTChartViewModel);

        /// <summary>
        /// Defines the AbsorbanceChartViewModelPropertyName
        /// </summary>
        public static string AbsorbanceChartViewModelPropertyName = GetPropertyName((p) => p.AbsorbanceChartViewModel);

        /// <summary>
        /// Defines the DiffChartViewModelPropertyName
        /// </summary>
        public static string DiffChartViewModelPropertyName = GetPropertyName((p) => p.DiffChartViewModel);

        /// <summary>
        /// Defines the TympChartViewModelPropertyName
        /// </summary>
        public static string TympChartViewModelPropertyName = GetPropertyName((p) => p.TympChartViewModel);

        /// <summary>
        /// Defines the TympDetailViewModelPropertyName
        /// </summary>
        public static string TympDetailViewModelPropertyName = GetPropertyName((p) => p.TympDetailViewModel);

        /// <summary>
        /// Defines the WideBandDetailViewModelPropertyName
        /// </summary>
        public static string WideBandDetailViewModelPropertyName = GetPropertyName((p) => p.WideBandDetailViewModel);

        /// <summary>
        /// Defines the LegendVisibilityPropertyName
        /// </summary>
        private static readonly string LegendVisibilityPropertyName = GetPropertyName((x) => x.LegendVisibility);

        /// <summary>
        /// Defines the WBTLegendVisibilityPropertyName
        /// </summary>
        public static readonly string WBTLegendVisibilityPropertyName = GetPropertyName((x) => x.WBTLegendVisibility);

        /// <summary>
        /// Defines the SFLegendVisibilityPropertyName
        /// </summary>
        public static readonly string SFLegendVisibilityPropertyName = GetPropertyName((x) => x.SFLegendVisibility);

        /// <summary>
        /// Defines the SFLegendLabelPropertyName
        /// </summary>
        public static readonly string SFLegendLabelPropertyName = GetPropertyName((x) => x.SFLegendLabel);

        /// <summary>
        /// Defines the CAVGLegendVisibilityPropertyName
        /// </summary>
        public static readonly string CAVGLegendVisibilityPropertyName = GetPropertyName((x) => x.CAVGLegendVisibility);

        /// <summary>
        /// Defines the PeakLegendVisibilityPropertyName
        /// </summary>
        public static readonly string PeakLegendVisibilityPropertyName = GetPropertyName((x) => x.PeakLegendVisibility);

        /// <summary>
        /// Defines the AmbientLegendVisibilityPropertyName
        /// </summary>
        public static readonly string AmbientLegendVisibilityPropertyName = GetPropertyName((x) => x.AmbientLegendVisibility);

        /// <summary>
        /// Defines the NormLegendVisibilityPropertyName
        /// </summary>
        public static readonly string NormLegendVisibilityPropertyName = GetPropertyName((x) => x.NormLegendVisibility);

        /// <summary>
        /// Defines the NormLegendLabelPropertyName
        /// </summary>
        public static readonly string NormLegendLabelPropertyName = GetPropertyName((x) => x.NormLegendLabel);

        /// <summary>
        /// Defines the PressureLegendLabelPropertyName
        /// </summary>
        public static readonly string PressureLegendLabelPropertyName = GetPropertyName((x) => x.PressureLegendLabel);

        #endregion

        #region Private PropertyNames
        
        /// <summary>
        /// Defines the WideBandSubTestTypePropertyName
        /// </summary>
        private readonly string WideBandSubTestTypePropertyName;

        /// <summary>
        /// Defines the IsDisplayPropertyName
        /// </summary>
        private readonly string IsDisplayPropertyName;

        /// <summary>
        /// Defines the IsWideBandDetailDisplayPropertyName
        /// </summary>
        private readonly string IsWideBandDetailDisplayPropertyName;

        /// <summary>
        /// Defines the UserIndexPropertyName
        /// </summary>
        private readonly string UserIndexPropertyName;

        /// <summary>
        /// Defines the IsWBTChartDisplayPropertyName
        /// </summary>
        private readonly string IsWBTChartDisplayPropertyName;

        /// <summary>
        /// Defines the IsAbsorbanceChartDisplayPropertyName
        /// </summary>
        private readonly string IsAbsorbanceChartDisplayPropertyName;

        /// <summary>
        /// Defines the IsDiffChartDisplayPropertyName
        /// </summary>
        private readonly string IsDiffChartDisplayPropertyName;

        /// <summary>
        /// Defines the IsTympChartDisplayPropertyName
        /// </summary>
        private readonly string IsTympChartDisplayPropertyName;

        /// <summary>
        /// Defines the IsDiffNormSettingNameVisiblePropertyName
        /// </summary>
        private readonly string IsDiffNormSettingNameVisiblePropertyName;

        /// <summary>
        /// Defines the DiffLeftRightOperandPropertyName
        /// </summary>
        private readonly string DiffLeftRightOperandPropertyName;

        /// <summary>
        /// Defines the DiffNormSettingNamePropertyName
        /// </summary>
        private readonly string DiffNormSettingNamePropertyName;



        #endregion

        #region Members

        /// <summary>
        /// Defines the dataProvider
        /// </summary>
        private readonly IDataProvider dataProvider;

        /// <summary>
        /// Defines the wbtChartViewModelProperty
        /// </summary>
        private readonly Property<WideBandWBTChartViewModel> wbtChartViewModelProperty;

        /// <summary>
        /// Defines the absorbanceChartViewModelProperty
        /// </summary>
        private readonly Property<WideBandAbsorbanceChartViewModel> absorbanceChartViewModelProperty;

        /// <summary>
        /// Defines the diffChartViewModelProperty
        /// </summary>
        private readonly Property<WideBandDiffChartViewModel> diffChartViewModelProperty;

        /// <summary>
        /// Defines the tympChartViewModelProperty
        /// </summary>
        private readonly Property<TympanometryChartViewModel> tympChartViewModelProperty;

        /// <summary>
        /// Defines the widebandDetailViewModelProperty
        /// </summary>
        private readonly Property<WideBandDetailViewModel> widebandDetailViewModelProperty;

        /// <summary>
        /// Defines the tympDetailViewModelProperty
        /// </summary>
        private readonly Property<TympanometryDetailViewModel> tympDetailViewModelProperty;

        /// <summary>
        /// Defines the legendVisibilityProperty
        /// </summary>
        private readonly Property<Visibility> legendVisibilityProperty;

        /// <summary>
        /// Defines the propertyFactory
        /// </summary>
        private readonly PropertyFactory<WideBandUserViewModel> propertyFactory;

        /// <summary>
        /// Defines the configurationHolder
        /// </summary>
        private readonly PrincipalHolder<WideBandGraphConfiguration> configurationHolder;

        /// <summary>
        /// Defines the widebandTympanometryHolder
        /// </summary>
        private readonly PrincipalHolder<WideBandTympanometry> widebandTympanometryHolder;

        /// <summary>
        /// Defines the optionHolders
        /// </summary>
        private readonly List<PrincipalHolder<Option>> optionHolders;

        /// <summary>
        /// Defines the widebandSubTestTypeProperty
        /// </summary>
        private Property<WideBandSubTestType> widebandSubTestTypeProperty;

        /// <summary>
        /// Defines the isDisplayProperty
        /// </summary>
        private Property<bool> isDisplayProperty;

        /// <summary>
        /// Defines the isWideBandDetailDisplayProperty
        /// </summary>
        private Property<bool> isWideBandDetailDisplayProperty;

        /// <summary>
        /// Defines the userIndexProperty
        /// </summary>
        private Property<int> userIndexProperty;

        /// <summary>
        /// Defines the isWBTChartDisplayProperty
        /// </summary>
        private Property<bool> isWBTChartDisplayProperty;

        /// <summary>
        /// Defines the isAbsorbanceChartDisplayProperty
        /// </summary>
        private Property<bool> isAbsorbanceChartDisplayProperty;

        /// <summary>
        /// Defines the isDiffChartDisplayProperty
        /// </summary>
        private Property<bool> isDiffChartDisplayProperty;

        /// <summary>
        /// Defines the isTympChartDisplayProperty
        /// </summary>
        private Property<bool> isTympChartDisplayProperty;


        /// <summary>
        /// Defines the isDiffNormSettingNameVisibleProperty
        /// </summary>
        private Property<Visibility> isDiffNormSettingNameVisibleProperty;

        /// <summary>
        /// Defines the diffLeftRightOperandProperty
        /// </summary>
        private Property<string> diffLeftRightOperandProperty;

        /// <summary>
        /// Defines the diffNormSettingNameProperty
        /// </summary>
        private Property<string> diffNormSettingNameProperty;

        /// <summary>
        /// Defines the displayGraphHolder
        /// </summary>
        private PrincipalHolder<Option> displayGraphHolder;

        /// <summary>
        /// Defines the displayDetailHolder
        /// </summary>
        private PrincipalHolder<Option> displayDetailHolder;

        /// <summary>
        /// Defines the reportConfigurationHolder
        /// </summary>
        private PrincipalHolder<IReportConfiguration> reportConfigurationHolder;

        #region Legend

        /// <summary>
        /// Defines the wbtLegendVisibilityProperty
        /// </summary>
        private Property<Visibility> wbtLegendVisibilityProperty;

        /// <summary>
        /// Defines the sfLegendVisibilityProperty
        /// </summary>
        private Property<Visibility> sfLegendVisibilityProperty;

        /// <summary>
        /// Defines the sfLegendLabelProperty
        /// </summary>
        private Property<string> sfLegendLabelProperty;

        /// <summary>
        /// Defines the cavgLegendVisibilityProperty
        /// </summary>
        private Property<Visibility> cavgLegendVisibilityProperty;

        /// <summary>
        /// Defines the peakLegendVisibilityProperty
        /// </summary>
        private Property<Visibility> peakLegendVisibilityProperty;

        /// <summary>
        /// Defines the ambientLegendVisibilityProperty
        /// </summary>
        private Property<Visibility> ambientLegendVisibilityProperty;

        /// <summary>
        /// Defines the normLegendVisibilityProperty
        /// </summary>
        private Property<Visibility> normLegendVisibilityProperty;

        /// <summary>
        /// Defines the normLegendLabelProperty
        /// </summary>
        private Property<string> normLegendLabelProperty;

        /// <summary>
        /// Defines the pressureLegendLabelProperty
        /// </summary>
        private readonly Property<string> pressureLegendLabelProperty;

        #endregion

        /// <summary>
        /// Defines the suiteDataProvider
        /// </summary>
        private ISuiteDataProvider suiteDataProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WideBandUserViewModel"/> class.
        /// </summary>
        /// <param name="configuration">The configuration<see cref="WideBandGraphConfiguration"/></param>
        /// <param name="dataProvider">The dataProvider<see cref="IDataProvider"/></param>
        /// <param name="subTestType">The subTestType<see cref="WideBandSubTestType"/></param>
        /// <param name="userIndex">The userIndex<see cref="int"/></param>
        public WideBandUserViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider, WideBandSubTestType subTestType, int userIndex)
        {
            // The instance property names are resolved from lambdas here, at the top of the
            // constructor, because each CreateProperty call further down takes one of these
            // strings as its key. They must therefore be assigned before the factory block runs.
            // The public and legend names are static fields and are already set when the type
            // initializes.
            WideBandSubTestTypePropertyName = GetPropertyName((p) => p.SubTestType);
            IsDisplayPropertyName = GetPropertyName((p) => p.IsDisplay);
            IsWideBandDetailDisplayPropertyName = GetPropertyName((p) => p.IsWideBandDetailDisplay);
            UserIndexPropertyName = GetPropertyName((p) => p.UserIndex);
            IsWBTChartDisplayPropertyName = GetPropertyName((p) => p.IsWBTChartDisplay);
            IsAbsorbanceChartDisplayPropertyName = GetPropertyName((p) => p.IsAbsorbanceChartDisplay);
            IsDiffChartDisplayPropertyName = GetPropertyName((p) => p.IsDiffChartDisplay);
            IsTympChartDisplayPropertyName = GetPropertyName((p) => p.IsTympChartDisplay);
            IsDiffNormSettingNameVisiblePropertyName = GetPropertyName((x) => x.IsDiffNormSettingNameVisible);
            DiffLeftRightOperandPropertyName = GetPropertyName((x) => x.DiffLeftRightOperand);
            DiffNormSettingNamePropertyName = GetPropertyName((x) => x.DiffNormSettingName);

            // Kept for the Session lookups that the event handlers, UpdateData and
            // SetUserAbsorbanceLegendsVisibility make long after construction.
            this.dataProvider = dataProvider;

            // Only a provider that also implements ISuiteDataProvider exposes the suite's
            // tympanometry configuration. For any other provider the cast yields null, no
            // normative-curve subscription is made here, and Dispose skips the matching
            // unsubscribe.
            suiteDataProvider = dataProvider as ISuiteDataProvider;
            if (suiteDataProvider != null)
            {
                // When the suite's DisplayNormativeCurves setting changes,
                // TympanometryConfiguration_PropertyChanged copies it onto the tymp chart and then
                // reloads everything from the session.
                suiteDataProvider.Config.TympanometryConfiguration.PropertyChanged += TympanometryConfiguration_PropertyChanged;
            }

            // The report configuration is wrapped before any chart view model is built, because
            // the tymp chart's initial NormativeEnabled value is read from
            // reportConfigurationHolder.Principal further down.
            reportConfigurationHolder = new PrincipalHolder<IReportConfiguration>(dataProvider.ReportConfiguration);
            // Changes to the report configuration's DisplayNormativeCurves reach the tymp chart
            // through ReportConfiguration_PropertyChanged, which does not rerun UpdateData.
            reportConfigurationHolder.Principal.PropertyChanged += ReportConfiguration_PropertyChanged;

            // PrincipleHolder for Configuration object.
            configurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            // Registers a callback keyed on the configuration's Layout, which is the ear this view
            // shows. When it fires, the view is told that the Ear of every child view model may
            // have changed, as may the tymp chart's wide-band peak indicator flag.
            configurationHolder.Add((p) => p.Layout, (c, d) =>
                    {
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.WBTChartViewModel.Ear));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.AbsorbanceChartViewModel.Ear));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.DiffChartViewModel.Ear));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.TympChartViewModel.Ear));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.TympChartViewModel.DisplayWideBandPeakIndicator));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.WideBandDetailViewModel.Ear));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.TympDetailViewModel.Ear));
                    });
            // OnPrincipalsPropertiesChanged receives every property change of the graph
            // configuration. It recomputes IsDisplay each time, and for a SubTestType change it
            // also reruns SetUpUserChartsVisibility.
            configurationHolder.PrincipalsPropertiesChanged += OnPrincipalsPropertiesChanged;

            // PrincipleHolder for Display Graph Option.
            displayGraphHolder = new PrincipalHolder<Option>(configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph);
            // The wide-band tympanometry graph option is watched directly. Clearing it hides all
            // four charts at once; selecting it rebuilds the state from the session through
            // WideBandGraphOptions_PropertyChanged.
            configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.PropertyChanged += WideBandGraphOptions_PropertyChanged;

            // PrincipleHolder for Display Detail Option.
            displayDetailHolder = new PrincipalHolder<Option>(configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation);
            // The wide-band tymp information option is watched the same way. Clearing it hides the
            // wide-band detail and the tymp chart; selecting it reruns UpdateData.
            configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.PropertyChanged += WideBandTympInformation_PropertyChanged;

            // Both option holders are also collected in this list, which Dispose clears after
            // disposing the holders individually.
            optionHolders = new List<PrincipalHolder<Option>>()
            {
                displayGraphHolder,
                displayDetailHolder
            };

            // Every observable value below comes from this factory. It is handed
            // OnPropertyChangedEvent as its callback, and each call fills one private Property
            // field through its out parameter under the name given as its first argument.
            propertyFactory = new PropertyFactory<WideBandUserViewModel>(OnPropertyChangedEvent);
            // UserIndex selects which of WBUserTab1, WBUserTab2 or WBUserTab3 this instance reads.
            // With any value other than 1, 2 or 3, no tab-specific branch in UpdateData,
            // SetUpUserChartsVisibility or GetUserTabItem applies.
            propertyFactory.CreateProperty(UserIndexPropertyName, out userIndexProperty, userIndex);
            // SubTestType is this tab's own identity. OnPrincipalsPropertiesChanged compares it
            // with the configuration's SubTestType to decide IsDisplay, and
            // SetUpUserChartsVisibility uses it when a tab has no sub-test type.
            propertyFactory.CreateProperty(WideBandSubTestTypePropertyName, out widebandSubTestTypeProperty, subTestType);
            // IsDisplay and the four chart flags are created without an explicit initial value.
            // UpdateData, at the end of the constructor, assigns the chart flags from the session.
            propertyFactory.CreateProperty(IsDisplayPropertyName, out isDisplayProperty);
            propertyFactory.CreateProperty(IsWideBandDetailDisplayPropertyName, out isWideBandDetailDisplayProperty, false);
            // The diff norm-setting caption starts collapsed, with empty operand and setting
            // texts, until a diff tab is shown.
            propertyFactory.CreateProperty(IsDiffNormSettingNameVisiblePropertyName, out isDiffNormSettingNameVisibleProperty, Visibility.Collapsed);
            propertyFactory.CreateProperty(DiffLeftRightOperandPropertyName, out diffLeftRightOperandProperty, string.Empty);
            propertyFactory.CreateProperty(DiffNormSettingNamePropertyName, out diffNormSettingNameProperty, string.Empty);
            propertyFactory.CreateProperty(IsWBTChartDisplayPropertyName, out isWBTChartDisplayProperty);
            propertyFactory.CreateProperty(IsAbsorbanceChartDisplayPropertyName, out isAbsorbanceChartDisplayProperty);
            propertyFactory.CreateProperty(IsDiffChartDisplayPropertyName, out isDiffChartDisplayProperty);
            propertyFactory.CreateProperty(IsTympChartDisplayPropertyName, out isTympChartDisplayProperty);
#pragma warning disable PC001 // API not supported on all platforms
            // Each child view model is created once with the shared configuration and keeps the
            // same instance for this object's lifetime; UpdateData only refreshes its data. The
            // three wide-band charts are created with a font size of 9.
            propertyFactory.CreateProperty(WBTChartViewModelPropertyName, out wbtChartViewModelProperty, new WideBandWBTChartViewModel(configuration) { FontSize = 9 });
            propertyFactory.CreateProperty(AbsorbanceChartViewModelPropertyName, out absorbanceChartViewModelProperty, new WideBandAbsorbanceChartViewModel(configuration) { FontSize = 9 });
            propertyFactory.CreateProperty(DiffChartViewModelPropertyName, out diffChartViewModelProperty, new WideBandDiffChartViewModel(configuration) { FontSize = 9 });
            // The tymp chart gets this tab's userIndex and is marked as coming from the wide-band
            // user selection. Its normative curves start from the report configuration's
            // DisplayNormativeCurves, so reportConfigurationHolder has to exist before this line.
            propertyFactory.CreateProperty(TympChartViewModelPropertyName, out tympChartViewModelProperty, new TympanometryChartViewModel(configuration, userIndex, null) { IsFromWideBandUserSelect = true, NormativeEnabled = reportConfigurationHolder.Principal.DisplayNormativeCurves });
            // Both detail view models receive the ear from the configuration's Layout at the
            // moment of construction, together with the data provider.
            propertyFactory.CreateProperty(WideBandDetailViewModelPropertyName, out widebandDetailViewModelProperty, new WideBandDetailViewModel(configuration, dataProvider, configurationHolder.Principal.Layout));
            propertyFactory.CreateProperty(TympDetailViewModelPropertyName, out tympDetailViewModelProperty, new TympanometryDetailViewModel(configuration, dataProvider, false, configurationHolder.Principal.Layout));
#pragma warning restore PC001 // API not supported on all platforms

            #region Legend

            // Every legend entry starts collapsed. Only SetUserWBTLegendsVisibility,
            // SetUserAbsorbanceLegendsVisibility or the fallback branches of UpdateData change
            // these values.
            propertyFactory.CreateProperty(WBTLegendVisibilityPropertyName, out wbtLegendVisibilityProperty, Visibility.Collapsed);
            propertyFactory.CreateProperty(SFLegendVisibilityPropertyName, out sfLegendVisibilityProperty, Visibility.Collapsed);
            propertyFactory.CreateProperty(CAVGLegendVisibilityPropertyName, out cavgLegendVisibilityProperty, Visibility.Collapsed);
            // This is the starting caption for the single-frequency legend.
            // SetUserWBTLegendsVisibility replaces it with a formatted frequency caption whenever
            // that legend is shown.
            propertyFactory.CreateProperty(SFLegendLabelPropertyName, out sfLegendLabelProperty, "SF");
            propertyFactory.CreateProperty(PeakLegendVisibilityPropertyName, out peakLegendVisibilityProperty, Visibility.Collapsed);
            propertyFactory.CreateProperty(AmbientLegendVisibilityPropertyName, out ambientLegendVisibilityProperty, Visibility.Collapsed);
            propertyFactory.CreateProperty(NormLegendVisibilityPropertyName, out normLegendVisibilityProperty, Visibility.Collapsed);
            // The norm legend starts with the generic NormPhrase resource. It is replaced only
            // when a norm whose Id matches the absorbance data's WbNormId is found.
            propertyFactory.CreateProperty(NormLegendLabelPropertyName, out normLegendLabelProperty, Resources.NormPhrase);
            // An empty raw pressure text makes the PressureLegendLabel getter return an empty
            // string instead of a formatted caption.
            propertyFactory.CreateProperty(PressureLegendLabelPropertyName, out pressureLegendLabelProperty, string.Empty);
            // The tymp legend starts Hidden rather than Collapsed, so in WPF it still keeps its
            // layout space. It becomes Visible only for a standard tymp tab whose tympanometry has
            // AdmittanceStatus Bg.
            propertyFactory.CreateProperty(LegendVisibilityPropertyName, out legendVisibilityProperty, Visibility.Hidden);

            #endregion

            // Fills all flags, legends and child view models from the current session. It must
            // come last because it reads and writes every property created above; a missing
            // property at this point would leave a null Property field.
            UpdateData(dataProvider.Session);
        }

        /// <summary>
        /// This handler is attached only when the data provider is an ISuiteDataProvider.
        /// </summary>
        private void TympanometryConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler reacts only to DisplayNormativeCurves, since nameof yields just the
            // member name. It also requires that the sender really is a TympanometryConfiguration;
            // every other property change is ignored.
            if (e.PropertyName.Equals(nameof(suiteDataProvider.Config.TympanometryConfiguration.DisplayNormativeCurves)) && sender is TympanometryConfiguration config)
            {
                // The flag is placed on the tymp chart first, so that it is already set when
                // UpdateData reloads the tymp data.
                TympChartViewModel.NormativeEnabled = config.DisplayNormativeCurves;
                UpdateData(dataProvider.Session);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the EarBrush.
        /// </summary>
        public Brush EarBrush { get; set; }


        /// <summary>
        /// Gets the LegendVisibility.
        /// </summary>
        public Visibility LegendVisibility
        {
            // This value has no public setter. It changes only through legendVisibilityProperty,
            // in UpdateData's tymp and fallback branches.
            get { return legendVisibilityProperty.Value; }
        }

        /// <summary>
        /// Gets or sets the SubTestType.
        /// </summary>
        public WideBandSubTestType SubTestType
        {
            get { return widebandSubTestTypeProperty.Value; }
            set { widebandSubTestTypeProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the UserIndex.
        /// </summary>
        public int UserIndex
        {
            get { return userIndexProperty.Value; }
            set { userIndexProperty.Value = value; }
        }

        /// <summary>
        /// Gets ViewModel for WBT Graph.
        /// </summary>
        public WideBandWBTChartViewModel WBTChartViewModel
        {
            // The chart and detail view model properties are getter-only. The instance behind each
            // one is fixed at construction, and only its data is refreshed.
            get { return wbtChartViewModelProperty.Value; }
        }

        /// <summary>
        /// Gets ViewModel for Absorbance Graph.
        /// </summary>
        public WideBandAbsorbanceChartViewModel AbsorbanceChartViewModel
        {
            get { return absorbanceChartViewModelProperty.Value; }
        }

        /// <summary>
        /// Gets ViewModel for Diff Graph.
        /// </summary>
        public WideBandDiffChartViewModel DiffChartViewModel
        {
            get { return diffChartViewModelProperty.Value; }
        }

        /// <summary>
        /// Gets ViewModel for Tympanometry Graph.
        /// </summary>
        public TympanometryChartViewModel TympChartViewModel
        {
            get { return tympChartViewModelProperty.Value; }
        }

        /// <summary>
        /// Gets ViewModel for Wideband Detail.
        /// </summary>
        public WideBandDetailViewModel WideBandDetailViewModel
        {
            get { return widebandDetailViewModelProperty.Value; }
        }

        /// <summary>
        /// Gets ViewModel for Tympanometry Detail.
        /// </summary>
        public TympanometryDetailViewModel TympDetailViewModel
        {
            get { return tympDetailViewModelProperty.Value; }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the DisplayGraph.
        /// </summary>
        public bool DisplayGraph
        {
            get
            {
                // DisplayGraph keeps no state of its own. It reads and writes the IsSelected flag
                // of the configuration's WideBandTympanometryGraph option, and changes to that
                // option are picked up by WideBandGraphOptions_PropertyChanged.
                return configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.IsSelected;
            }
            set
            {
                configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.IsSelected = value;
            }
        }

        /// <summary>
        /// Gets or sets the DisplayTympDetail.
        /// </summary>
        public bool DisplayTympDetail
        {
            get
            {
                // DisplayTympDetail is likewise a pass-through to the WideBandTympInformation
                // option's IsSelected flag, which WideBandTympInformation_PropertyChanged watches.
                return configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.IsSelected;
            }
            set
            {
                configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.IsSelected = value;
            }
        }

        /// <summary>
        /// Gets or sets the IsDisplay.
        /// </summary>
        public bool IsDisplay
        {
            get { return isDisplayProperty.Value; }
            set
            {
                isDisplayProperty.Value = value;
                RaisePropertyChangedEvent("IsDispalyPropertyName");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsWideBandDetailDisplay.
        /// </summary>
        public bool IsWideBandDetailDisplay
        {
            get
            {
                // Reading this property also writes its backing value. A shown tymp chart forces
                // it to false; otherwise it is recomputed as IsDisplay && DisplayTympDetail, so
                // whatever the setter stored is replaced on each read. Example: IsTympChartDisplay
                // false, IsDisplay true and DisplayTympDetail false give false.
                if (IsTympChartDisplay)
                {
                    isWideBandDetailDisplayProperty.Value = false;
                    return false;
                }
                else
                {
                    isWideBandDetailDisplayProperty.Value = IsDisplay && DisplayTympDetail;
                    return isWideBandDetailDisplayProperty.Value;
                }
            }
            set
            {
                isWideBandDetailDisplayProperty.Value = value;
                RaisePropertyChangedEvent(nameof(IsWideBandDetailDisplayPropertyName));
            }
        }

        /// <summary>
        /// Gets or sets the IsWBTChartDisplay.
        /// </summary>
        public bool IsWBTChartDisplay
        {
            // The four chart flags are written by UpdateData, SetUpUserChartsVisibility and the
            // graph option handler. Each is normally ANDed with DisplayGraph; the no-sub-test
            // fallbacks set the WBT flag differently.
            get { return isWBTChartDisplayProperty.Value; }
            set
            {
                isWBTChartDisplayProperty.Value = value;
                RaisePropertyChangedEvent(nameof(IsWBTChartDisplayPropertyName));
            }
        }

        /// <summary>
        /// Gets or sets the IsAbsorbanceChartDisplay.
        /// </summary>
        public bool IsAbsorbanceChartDisplay
        {
            get { return isAbsorbanceChartDisplayProperty.Value; }
            set
            {
                isAbsorbanceChartDisplayProperty.Value = value;
                RaisePropertyChangedEvent(nameof(IsAbsorbanceChartDisplayPropertyName));
            }
        }

        /// <summary>
        /// Gets or sets the IsDiffChartDisplay.
        /// </summary>
        public bool IsDiffChartDisplay
        {
            get { return isDiffChartDisplayProperty.Value; }
            set
            {
                isDiffChartDisplayProperty.Value = value;
                RaisePropertyChangedEvent(nameof(IsDiffChartDisplayPropertyName));
            }
        }

        /// <summary>
        /// Gets or sets DiffLeftRightOperand.
        /// </summary>
        public string DiffLeftRightOperand
        {
            // DiffLeftRightOperand holds the operand caption shown with the diff chart. Only the
            // diff branch of UpdateData sets it, and it keeps its last text when the diff chart is
            // hidden.
            get { return diffLeftRightOperandProperty.Value; }
            set
            {
                diffLeftRightOperandProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets DiffNormSettingName.
        /// </summary>
        public string DiffNormSettingName
        {
            get { return diffNormSettingNameProperty.Value; }
            set
            {
                diffNormSettingNameProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets IsDiffNormSettingNameVisible.
        /// </summary>
        public Visibility IsDiffNormSettingNameVisible
        {
            // IsDiffNormSettingNameVisible decides whether the norm-setting caption appears next
            // to the diff chart. UpdateData collapses it except for a shown diff chart with a Norm
            // operand.
            get
            {
                return isDiffNormSettingNameVisibleProperty.Value;
            }
            set
            {
                isDiffNormSettingNameVisibleProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the IsTympChartDisplay.
        /// </summary>
        public bool IsTympChartDisplay
        {
            get { return isTympChartDisplayProperty.Value; }
            set
            {
                isTympChartDisplayProperty.Value = value;
                RaisePropertyChangedEvent(nameof(IsTympChartDisplayPropertyName));

                // The tymp chart and the wide-band detail panel exclude each other. Showing the
                // tymp chart hides the detail, and hiding the tymp chart restores the detail to
                // IsDisplay && DisplayTympDetail. The chart flag is stored first, so the detail
                // getter already sees the new value.
                if (isTympChartDisplayProperty.Value)
                    IsWideBandDetailDisplay = false;
                else
                    IsWideBandDetailDisplay = IsDisplay && DisplayTympDetail;
            }
        }

        #endregion

        #region Legend Properties

        /// <summary>
        /// Gets or sets the WBTLegendVisibility.
        /// </summary>
        public Visibility WBTLegendVisibility
        {
            // The legend setters only store the value; the helpers and UpdateData decide when each
            // legend is shown.
            get { return wbtLegendVisibilityProperty.Value; }
            set
            {
                wbtLegendVisibilityProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the SFLegendVisibility.
        /// </summary>
        public Visibility SFLegendVisibility
        {
            get { return sfLegendVisibilityProperty.Value; }
            set
            {
                sfLegendVisibilityProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the SFLegendLabel.
        /// </summary>
        public string SFLegendLabel
        {
            get { return sfLegendLabelProperty.Value; }
            set
            {
                sfLegendLabelProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the CAVGLegendVisibility.
        /// </summary>
        public Visibility CAVGLegendVisibility
        {
            get { return cavgLegendVisibilityProperty.Value; }
            set
            {
                cavgLegendVisibilityProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the PeakLegendVisibility.
        /// </summary>
        public Visibility PeakLegendVisibility
        {
            get { return peakLegendVisibilityProperty.Value; }
            set
            {
                peakLegendVisibilityProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the AmbientLegendVisibility.
        /// </summary>
        public Visibility AmbientLegendVisibility
        {
            get { return ambientLegendVisibilityProperty.Value; }
            set
            {
                ambientLegendVisibilityProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the NormLegendVisibility.
        /// </summary>
        public Visibility NormLegendVisibility
        {
            get { return normLegendVisibilityProperty.Value; }
            set
            {
                normLegendVisibilityProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the NormLegendLabel.
        /// </summary>
        public string NormLegendLabel
        {
            get { return normLegendLabelProperty.Value; }
            set
            {
                normLegendLabelProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the PressureLegendLabel.
        /// </summary>
        public string PressureLegendLabel
        {
            // The raw value holds the invariant-culture pressure text written by
            // SetUserAbsorbanceLegendsVisibility. A non-empty value is inserted into the
            // AbsorbancePressureLegendLabel resource format. Example: raw text "-50" yields that
            // format with -50 filled in, while empty raw text yields an empty string.
            get { return pressureLegendLabelProperty.Value != string.Empty ? string.Format(Resources.AbsorbancePressureLegendLabel, pressureLegendLabelProperty.Value) : string.Empty; }
            set
            {
                // Only the raw text is stored here; all formatting happens in the getter, so
                // callers assign the plain pressure value.
                pressureLegendLabelProperty.Value = value;
            }
        }

        #endregion

        /// <summary>
        /// The GetPropertyName
        /// </summary>
        /// <param name="propertyExpression">The propertyExpression<see cref="Expression{Func{WideBandUserViewModel, object}}"/></param>
        /// <returns>The <see cref="string"/></returns>
        private static string GetPropertyName(Expression<Func<WideBandUserViewModel, object>> propertyExpression)
        {
            // Delegates to TypeUtil with this class as the type argument, so every name above is
            // resolved from a lambda over WideBandUserViewModel rather than from a hand-written
            // string.
            return IxtadorCore.Util.TypeUtil.GetPropertyName<WideBandUserViewModel>(propertyExpression);
        }

        /// <summary>
        /// The WideBandTympInformation_PropertyChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="PropertyChangedEventArgs"/></param>
        private void WideBandTympInformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change of the information option enters this handler, not only
            // IsSelected. When the option is cleared, the wide-band detail and the tymp chart are
            // both hidden; when it is set, UpdateData recomputes every flag from the session.
            if (sender is Option option)
            {
                if (!option.IsSelected)
                {
                    IsWideBandDetailDisplay = false;
                    IsTympChartDisplay = false;
                }
                else
                {
                    UpdateData(dataProvider.Session);
                }
                // DisplayTympDetail is notified in both cases, because its value lives on the
                // option rather than in a Property of this class.
                RaisePropertyChangedEvent(GetPropertyName((x) => x.DisplayTympDetail));
            }
        }

        /// <summary>
        /// The WideBandGraphOptions_PropertyChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="PropertyChangedEventArgs"/></param>
        private void WideBandGraphOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Option option)
            {
                // Clearing the graph option hides all four charts at once. Setting it reruns
                // UpdateData, where each chart flag is again ANDed with DisplayGraph.
                if (!option.IsSelected)
                {
                    IsWBTChartDisplay = false;
                    IsAbsorbanceChartDisplay = false;
                    IsDiffChartDisplay = false;
                    IsTympChartDisplay = false;
                }
                else
                {
                    UpdateData(dataProvider.Session);
                }
                // DisplayGraph is raised by hand because it reads straight through to the option
                // and has no Property of its own.
                RaisePropertyChangedEvent(GetPropertyName((x) => x.DisplayGraph));
            }
        }

        /// <summary>
        /// The Report Configuration_PropertyChanged.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="PropertyChangedEventArgs"/>.</param>
        private void ReportConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler reacts only to the literal name DisplayNormativeCurves on the report
            // configuration. Unlike the suite configuration handler, it updates the tymp chart
            // through UpdateNormcurveDisplayConfig and does not reload session data.
            if (e.PropertyName.Equals("DisplayNormativeCurves"))
            {
                if (sender is IReportConfiguration reportConfiguration)
                {
                    TympChartViewModel.UpdateNormcurveDisplayConfig(reportConfiguration.DisplayNormativeCurves);
                }
            }
        }

        /// <summary>
        /// The UpdateData
        /// </summary>
        /// <param name="session">The session<see cref="Session"/></param>
        private void UpdateData(IxtadorCore.Domain.ModelEntities.Session session)
        {
            // Picks the session's wide-band test whose Ear equals the configured Layout. Every
            // branch below depends on whether such a test exists.
            WideBandTympanometry widebandTympanometry = FindWideBandTympanometryTest(session);

            // With no test for this ear, only the WBT chart may show, and only while DisplayGraph
            // is on. Every legend is collapsed and each child view model is cleared by passing
            // null data.
            if (widebandTympanometry == null)
            {
                IsWBTChartDisplay = DisplayGraph;
                IsAbsorbanceChartDisplay = false;
                IsDiffChartDisplay = false;
                IsDiffNormSettingNameVisible = Visibility.Collapsed;
                IsTympChartDisplay = false;
                IsWideBandDetailDisplay = true;

                WBTLegendVisibility = Visibility.Collapsed;
                SFLegendVisibility = Visibility.Collapsed;
                CAVGLegendVisibility = Visibility.Collapsed;
                PeakLegendVisibility = Visibility.Collapsed;
                AmbientLegendVisibility = Visibility.Collapsed;
                NormLegendVisibility = Visibility.Collapsed;
                wbtChartViewModelProperty.Value.UpdateData(null, UserIndex);

                absorbanceChartViewModelProperty.Value.UpdateData(null, UserIndex);
                diffChartViewModelProperty.Value.UpdateData(null, UserIndex);
                // The casts select the overload that takes
                // IDiagnosticTympanometry<DiagnosticLine>, which a bare null could not pick out.
                tympChartViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null, false);
                widebandDetailViewModelProperty.Value.UpdateData(null);
                tympDetailViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null);
                return;
            }

            // EarBrush is looked up in the application resources by ear. A Layout that is neither
            // Left nor Right leaves the previous brush. It is a plain auto-property, so assigning
            // it raises no change notification.
            if (Equals(configurationHolder.Principal.Layout, Ear.Left))
                EarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            else if (Equals(configurationHolder.Principal.Layout, Ear.Right))
                EarBrush = Application.Current.FindResource("RightEarBrush") as Brush;

            // isSpecialCase becomes true only when the selected user tab object itself is null. In
            // that case the wide-band detail view model receives null instead of the test.
            var isSpecialCase = false;

            // The three UserIndex branches are identical except for which tab they read
            // (WBUserTab1, 2 or 3) and which index they pass to the legend helpers.
            if (UserIndex == 1)
            {
                // The ?. operator yields null both when the tab is missing and when its sub-test
                // type is null. The else branch below tells these two cases apart through
                // isSpecialCase.
                WideBandSubTestType widebandSubTestType = widebandTympanometry.WBUserTab1?.WideBandSubTestType;

                if (widebandSubTestType != null)
                {
                    // At most one chart flag can be true, the one matching the tab's sub-test
                    // type, and each is ANDed with DisplayGraph. Example: type Absorbance with
                    // DisplayGraph on leaves only IsAbsorbanceChartDisplay true; with DisplayGraph
                    // off all four are false. Any of the four WBStandard types selects the tymp
                    // chart.
                    IsWBTChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.WBT) && DisplayGraph;
                    IsAbsorbanceChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Absorbance) && DisplayGraph;
                    IsDiffChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Diff) && DisplayGraph;
                    // Assigning IsTympChartDisplay also updates IsWideBandDetailDisplay through
                    // its setter, so the detail panel follows the tymp chart choice.
                    IsTympChartDisplay = (Equals(widebandSubTestType, WideBandSubTestType.WBStandard226) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard678) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard800) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard1000)) && DisplayGraph;

                    // The diff captions are touched only while the diff chart is shown. Otherwise
                    // the norm-setting caption is collapsed and DiffLeftRightOperand keeps its
                    // earlier text.
                    if (!IsDiffChartDisplay)
                    {
                        IsDiffNormSettingNameVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        // Joins the left and right operands with " - ", so operands A and B give
                        // "A - B". Null diff data or a null operand contributes an empty part to
                        // the concatenation.
                        DiffLeftRightOperand = widebandTympanometry.WBUserTab1?.WBDiffData?.OperandLeft + " - " + widebandTympanometry.WBUserTab1?.WBDiffData?.OperandRight;
                        // The norm-setting caption appears only when either operand equals the
                        // string "Norm". It wraps NormSettingName, so a setting named N gives
                        // "(Norm Setting: N)".
                        if (Equals(widebandTympanometry.WBUserTab1?.WBDiffData?.OperandLeft, "Norm") ||
                            Equals(widebandTympanometry.WBUserTab1?.WBDiffData?.OperandRight, "Norm"))
                        {
                            DiffNormSettingName = "(Norm Setting: " + widebandTympanometry.WBUserTab1?.WBDiffData?.NormSettingName + ")";
                            IsDiffNormSettingNameVisible = Visibility.Visible;
                        }
                        else
                        {
                            IsDiffNormSettingNameVisible = Visibility.Collapsed;
                        }
                    }

                    // The legend helpers run after the chart flags are set, because each one
                    // starts by checking IsWBTChartDisplay or IsAbsorbanceChartDisplay.
                    SetUserWBTLegendsVisibility(widebandTympanometry, 1);
                    SetUserAbsorbanceLegendsVisibility(widebandTympanometry, 1);
                }
                else
                {
                    // This branch is reached when the tab is missing or has no sub-test type. The
                    // WBT chart and the detail are shown here without checking DisplayGraph, and
                    // every legend is hidden.
                    if (widebandTympanometry.WBUserTab1 == null)
                        isSpecialCase = true;

                    IsWBTChartDisplay = true;
                    IsAbsorbanceChartDisplay = false;
                    IsDiffChartDisplay = false;
                    IsTympChartDisplay = false;
                    IsWideBandDetailDisplay = true;

                    WBTLegendVisibility = Visibility.Collapsed;
                    SFLegendVisibility = Visibility.Collapsed;
                    CAVGLegendVisibility = Visibility.Collapsed;
                    PeakLegendVisibility = Visibility.Collapsed;
                    AmbientLegendVisibility = Visibility.Collapsed;
                    NormLegendVisibility = Visibility.Collapsed;

                    // The tymp legend is set directly on its Property because LegendVisibility has
                    // no setter.
                    legendVisibilityProperty.Value = Visibility.Hidden;
                }
            }
            else if (UserIndex == 2)
            {
                // Same logic as user tab 1, reading WBUserTab2 and passing index 2 to the legend
                // helpers.
                WideBandSubTestType widebandSubTestType = widebandTympanometry.WBUserTab2?.WideBandSubTestType;

                if (widebandSubTestType != null)
                {
                    IsWBTChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.WBT) && DisplayGraph;
                    IsAbsorbanceChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Absorbance) && DisplayGraph;
                    IsDiffChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Diff) && DisplayGraph;
                    IsTympChartDisplay = (Equals(widebandSubTestType, WideBandSubTestType.WBStandard226) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard678) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard800) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard1000)) && DisplayGraph;

                    if (!IsDiffChartDisplay)
                    {
                        IsDiffNormSettingNameVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        DiffLeftRightOperand = widebandTympanometry.WBUserTab2?.WBDiffData?.OperandLeft + " - " + widebandTympanometry.WBUserTab2?.WBDiffData?.OperandRight;
                        if (Equals(widebandTympanometry.WBUserTab2?.WBDiffData?.OperandLeft, "Norm") ||
                            Equals(widebandTympanometry.WBUserTab2?.WBDiffData?.OperandRight, "Norm"))
                        {
                            DiffNormSettingName = "(Norm Setting: " + widebandTympanometry.WBUserTab2?.WBDiffData?.NormSettingName + ")";
                            IsDiffNormSettingNameVisible = Visibility.Visible;
                        }
                        else
                        {
                            IsDiffNormSettingNameVisible = Visibility.Collapsed;
                        }
                    }

                    SetUserWBTLegendsVisibility(widebandTympanometry, 2);
                    SetUserAbsorbanceLegendsVisibility(widebandTympanometry, 2);
                }
                else
                {
                    if (widebandTympanometry.WBUserTab2 == null)
                        isSpecialCase = true;

                    IsWBTChartDisplay = true;
                    IsAbsorbanceChartDisplay = false;
                    IsDiffChartDisplay = false;
                    IsTympChartDisplay = false;
                    IsWideBandDetailDisplay = true;

                    WBTLegendVisibility = Visibility.Collapsed;
                    SFLegendVisibility = Visibility.Collapsed;
                    CAVGLegendVisibility = Visibility.Collapsed;
                    PeakLegendVisibility = Visibility.Collapsed;
                    AmbientLegendVisibility = Visibility.Collapsed;
                    NormLegendVisibility = Visibility.Collapsed;

                    legendVisibilityProperty.Value = Visibility.Hidden;
                }
            }
            else if (UserIndex == 3)
            {
                // Same logic as user tab 1, reading WBUserTab3 and passing index 3 to the legend
                // helpers.
                WideBandSubTestType widebandSubTestType = widebandTympanometry.WBUserTab3?.WideBandSubTestType;

                if (widebandSubTestType != null)
                {
                    IsWBTChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.WBT) && DisplayGraph;
                    IsAbsorbanceChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Absorbance) && DisplayGraph;
                    IsDiffChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Diff) && DisplayGraph;
                    IsTympChartDisplay = (Equals(widebandSubTestType, WideBandSubTestType.WBStandard226) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard678) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard800) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard1000)) && DisplayGraph;

                    if (!IsDiffChartDisplay)
                    {
                        IsDiffNormSettingNameVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        DiffLeftRightOperand = widebandTympanometry.WBUserTab3?.WBDiffData?.OperandLeft + " - " + widebandTympanometry.WBUserTab3?.WBDiffData?.OperandRight;
                        if (Equals(widebandTympanometry.WBUserTab3?.WBDiffData?.OperandLeft, "Norm") ||
                            Equals(widebandTympanometry.WBUserTab3?.WBDiffData?.OperandRight, "Norm"))
                        {
                            DiffNormSettingName = "(Norm Setting: " + widebandTympanometry.WBUserTab3?.WBDiffData?.NormSettingName + ")";
                            IsDiffNormSettingNameVisible = Visibility.Visible;
                        }
                        else
                        {
                            IsDiffNormSettingNameVisible = Visibility.Collapsed;
                        }
                    }

                    SetUserWBTLegendsVisibility(widebandTympanometry, 3);
                    SetUserAbsorbanceLegendsVisibility(widebandTympanometry, 3);
                }
                else
                {
                    if (widebandTympanometry.WBUserTab3 == null)
                        isSpecialCase = true;

                    IsWBTChartDisplay = true;
                    IsAbsorbanceChartDisplay = false;
                    IsDiffChartDisplay = false;
                    IsTympChartDisplay = false;
                    IsWideBandDetailDisplay = true;

                    WBTLegendVisibility = Visibility.Collapsed;
                    SFLegendVisibility = Visibility.Collapsed;
                    CAVGLegendVisibility = Visibility.Collapsed;
                    PeakLegendVisibility = Visibility.Collapsed;
                    AmbientLegendVisibility = Visibility.Collapsed;
                    NormLegendVisibility = Visibility.Collapsed;

                    legendVisibilityProperty.Value = Visibility.Hidden;
                }
            }

            // The wide-band chart view models always receive the test and the user index, even
            // when their chart is hidden. The detail view model receives null only in the
            // missing-tab special case.
            wbtChartViewModelProperty.Value.UpdateData(widebandTympanometry, UserIndex);
            absorbanceChartViewModelProperty.Value.UpdateData(widebandTympanometry, UserIndex);
            diffChartViewModelProperty.Value.UpdateData(widebandTympanometry, UserIndex);
            widebandDetailViewModelProperty.Value.UpdateData(isSpecialCase ? null : widebandTympanometry);

            // Standard tymp data is loaded only for a present tab with one of the four WBStandard
            // types, and only if the tab's Item is a DiagnosticTympanometry.
            if (UserIndex == 1 && widebandTympanometry.WBUserTab1 != null)
            {
                if (Equals(widebandTympanometry.WBUserTab1.WideBandSubTestType, WideBandSubTestType.WBStandard226) ||
                    Equals(widebandTympanometry.WBUserTab1.WideBandSubTestType, WideBandSubTestType.WBStandard678) ||
                    Equals(widebandTympanometry.WBUserTab1.WideBandSubTestType, WideBandSubTestType.WBStandard800) ||
                    Equals(widebandTympanometry.WBUserTab1.WideBandSubTestType, WideBandSubTestType.WBStandard1000))
                {
                    var tympanometry = widebandTympanometry.WBUserTab1.Item as DiagnosticTympanometry;
                    if (tympanometry != null)
                    {
                        TympChartViewModel.IsFromWideBandUserSelect = true;
                        // The peak indicator follows the test's DisplayPeaks flag, and
                        // UserTabIndex tells the chart which user tab it is drawing for.
                        TympChartViewModel.DisplayWideBandPeakIndicator = widebandTympanometry.DisplayPeaks;
                        TympChartViewModel.UserTabIndex = UserIndex;
                        TympChartViewModel.UpdateData(tympanometry, true);
                        // The detail view receives the probe tone's LinguaFranca text and the
                        // number of lines in the tympanometry, counted by materialising Lines into
                        // a list.
                        TympDetailViewModel.ProbeToneString = tympanometry.ProbeTone.LinguaFranca;
                        TympDetailViewModel.UpdateData(tympanometry, tympanometry.Lines.ToList().Count, true);
                    }
                    // The tymp legend is Visible only for a DiagnosticTympanometry with
                    // AdmittanceStatus Bg; a non-tymp Item or any other status makes it Hidden.
                    // For tabs of other types this line is skipped, so LegendVisibility keeps its
                    // earlier value.
                    legendVisibilityProperty.Value = tympanometry == null || !Equals(tympanometry.AdmittanceStatus, AdmittanceStatus.Bg) ? Visibility.Hidden : Visibility.Visible;
                }
            }

            // Same as the tab 1 block, for WBUserTab2 when UserIndex is 2.
            if (UserIndex == 2 && widebandTympanometry.WBUserTab2 != null)
            {
                if (Equals(widebandTympanometry.WBUserTab2.WideBandSubTestType, WideBandSubTestType.WBStandard226) ||
                    Equals(widebandTympanometry.WBUserTab2.WideBandSubTestType, WideBandSubTestType.WBStandard678) ||
                    Equals(widebandTympanometry.WBUserTab2.WideBandSubTestType, WideBandSubTestType.WBStandard800) ||
                    Equals(widebandTympanometry.WBUserTab2.WideBandSubTestType, WideBandSubTestType.WBStandard1000))
                {
                    var tympanometry = widebandTympanometry.WBUserTab2.Item as DiagnosticTympanometry;
                    if (tympanometry != null)
                    {
                        TympChartViewModel.IsFromWideBandUserSelect = true;
                        TympChartViewModel.DisplayWideBandPeakIndicator = widebandTympanometry.DisplayPeaks;
                        TympChartViewModel.UserTabIndex = UserIndex;
                        TympChartViewModel.UpdateData(tympanometry, true);
                        TympDetailViewModel.ProbeToneString = tympanometry.ProbeTone.LinguaFranca;
                        TympDetailViewModel.UpdateData(tympanometry, tympanometry.Lines.ToList().Count, true);
                    }
                    legendVisibilityProperty.Value = tympanometry == null || !Equals(tympanometry.AdmittanceStatus, AdmittanceStatus.Bg) ? Visibility.Hidden : Visibility.Visible;
                }
            }

            // Same as the tab 1 block, for WBUserTab3 when UserIndex is 3.
            if (UserIndex == 3 && widebandTympanometry.WBUserTab3 != null)
            {
                if (Equals(widebandTympanometry.WBUserTab3.WideBandSubTestType, WideBandSubTestType.WBStandard226) ||
                    Equals(widebandTympanometry.WBUserTab3.WideBandSubTestType, WideBandSubTestType.WBStandard678) ||
                    Equals(widebandTympanometry.WBUserTab3.WideBandSubTestType, WideBandSubTestType.WBStandard800) ||
                    Equals(widebandTympanometry.WBUserTab3.WideBandSubTestType, WideBandSubTestType.WBStandard1000))
                {
                    var tympanometry = widebandTympanometry.WBUserTab3.Item as DiagnosticTympanometry;
                    if (tympanometry != null)
                    {
                        TympChartViewModel.IsFromWideBandUserSelect = true;
                        TympChartViewModel.DisplayWideBandPeakIndicator = widebandTympanometry.DisplayPeaks;
                        TympChartViewModel.UserTabIndex = UserIndex;
                        TympChartViewModel.UpdateData(tympanometry, true);
                        TympDetailViewModel.ProbeToneString = tympanometry.ProbeTone.LinguaFranca;
                        TympDetailViewModel.UpdateData(tympanometry, tympanometry.Lines.ToList().Count, true);
                    }
                    legendVisibilityProperty.Value = tympanometry == null || !Equals(tympanometry.AdmittanceStatus, AdmittanceStatus.Bg) ? Visibility.Hidden : Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The SetUserWBTLegendsVisibility
        /// </summary>
        /// <param name="test">The test<see cref="WideBandTympanometry"/></param>
        /// <param name="userIndex">The userIndex<see cref="int"/></param>
        private void SetUserWBTLegendsVisibility(WideBandTympanometry test, int userIndex)
        {
            // The WBT legends stay collapsed unless the WBT chart is shown. This relies on
            // UpdateData having already set IsWBTChartDisplay for the current tab.
            if (!IsWBTChartDisplay)
            {
                WBTLegendVisibility = Visibility.Collapsed;
                SFLegendVisibility = Visibility.Collapsed;
                CAVGLegendVisibility = Visibility.Collapsed;
            }
            else
            {
                var item = GetUserTabItem(userIndex, test);

                var result = false;

                // The legends apply only when the tab item is a WbtAveragePeak whose own sub-test
                // type is WBT. Any other item leaves result false, and all three legends are
                // collapsed further down.
                if (item is WbtAveragePeak peak && Equals(peak.WideBandSubTestType, WideBandSubTestType.WBT))
                {
                    result = true;
                    var wbtCurve = peak.ShowWbtCurve;
                    var freqCurve = peak.ShowFrequencyCurve;
                    var avgCurve = peak.ShowCustAvgCurve;
                    var lines = peak.WideBandGraphLines?.ToList();

                    // Each legend needs both the peak's show flag and at least one graph line of
                    // the matching type. If the line list is null or empty, result is still true
                    // and the three legends keep their previous values.
                    if (lines != null && lines.Count > 0)
                    {
                        var hasWBTLine = lines.Any(line => Equals(line.WbAbsGraphLineType, WbAbsGraphLineType.WBTAvgLine));
                        var hasFreqLine = lines.Any(line => Equals(line.WbAbsGraphLineType, WbAbsGraphLineType.WBTFreqLine));
                        var hasCustLine = lines.Any(line => Equals(line.WbAbsGraphLineType, WbAbsGraphLineType.WBTCustAvgLine));

                        if (wbtCurve && hasWBTLine)
                        {
                            WBTLegendVisibility = Visibility.Visible;
                        }
                        else
                        {
                            WBTLegendVisibility = Visibility.Collapsed;
                        }

                        if (freqCurve && hasFreqLine)
                        {
                            SFLegendVisibility = Visibility.Visible;
                            // The single-frequency caption is the WBTSFLegendLabel resource format
                            // filled with the peak's WbtFrequency.
                            SFLegendLabel = string.Format(Resources.WBTSFLegendLabel, peak.WbtFrequency);
                        }
                        else
                        {
                            SFLegendVisibility = Visibility.Collapsed;
                        }

                        if (avgCurve && hasCustLine)
                        {
                            CAVGLegendVisibility = Visibility.Visible;
                        }
                        else
                        {
                            CAVGLegendVisibility = Visibility.Collapsed;
                        }
                    }
                }

                if (!result)
                {
                    WBTLegendVisibility = Visibility.Collapsed;
                    SFLegendVisibility = Visibility.Collapsed;
                    CAVGLegendVisibility = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// The SetUserAbsorbanceLegendsVisibility
        /// </summary>
        /// <param name="test">The test<see cref="WideBandTympanometry"/></param>
        /// <param name="userIndex">The userIndex<see cref="int"/></param>
        private void SetUserAbsorbanceLegendsVisibility(WideBandTympanometry test, int userIndex)
        {
            // The absorbance legends stay collapsed unless the absorbance chart is shown, as set
            // by UpdateData just before this call.
            if (!IsAbsorbanceChartDisplay)
            {
                PeakLegendVisibility = Visibility.Collapsed;
                AmbientLegendVisibility = Visibility.Collapsed;
                NormLegendVisibility = Visibility.Collapsed;
            }
            else
            {
                var resultP = false;
                var resultA = false;
                var resultN = false;

                // Only a WBAbsData item produces absorbance legends. A null or different item
                // falls through, and the result flags collapse all three legends.
                var data = GetUserTabItem(userIndex, test) as WBAbsData;

                if (data != null)
                {
                    // Norm definitions come from this ear's test when it has any. Otherwise they
                    // come from the opposite ear's wide-band test, found through
                    // EarUtil.GetOtherEar of Layout. If neither test has any, no norm caption is
                    // set.
                    var otherTest = dataProvider.Session.FindTest<WideBandTympanometry>((t) => Equals(t.Ear, EarUtil.GetOtherEar(configurationHolder.Principal.Layout)));
                    IList<WBNorm> normDatas;

                    if (test.NormDatas != null && test.NormDatas?.Count > 0)
                    {
                        normDatas = test.NormDatas;
                    }
                    else if (otherTest?.NormDatas != null && otherTest?.NormDatas.Count > 0)
                    {
                        normDatas = otherTest?.NormDatas;
                    }
                    else
                    {
                        normDatas = null;
                    }

                    // The first norm whose Id equals the data's WbNormId sets the norm caption.
                    // With no match, the caption keeps its previous text, which starts as
                    // Resources.NormPhrase.
                    var absId = data.WbNormId;

                    if (normDatas != null)
                    {
                        foreach (var norm in normDatas)
                        {
                            if (Equals(norm.Id, absId))
                            {
                                normLegendLabelProperty.Value = string.Format(Resources.NormLegendLabelPhrase, norm.Title);
                                break;
                            }
                        }
                    }

                    // The visibilities and the pressure text are set only when the data's own
                    // sub-test type is Absorbance. The three result flags are raised together, so
                    // any other type collapses all three legends.
                    if (Equals(data.WideBandSubTestType, WideBandSubTestType.Absorbance))
                    {
                        PeakLegendVisibility = data.Peak ? Visibility.Visible : Visibility.Collapsed;

                        AmbientLegendVisibility = data.Ambient ? Visibility.Visible : Visibility.Collapsed;

                        NormLegendVisibility = data.ShowNorm ? Visibility.Visible : Visibility.Collapsed;

                        resultP = true;
                        resultA = true;
                        resultN = true;
                        // The pressure is converted with the invariant culture, so the text does
                        // not depend on the current culture's number format.
                        pressureLegendLabelProperty.Value = Convert.ToString(data.Pressure, CultureInfo.InvariantCulture);
                    }
                }

                if (!resultP)
                {
                    PeakLegendVisibility = Visibility.Collapsed;
                }

                if (!resultA)
                {
                    AmbientLegendVisibility = Visibility.Collapsed;
                }

                if (!resultN)
                {
                    NormLegendVisibility = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// The GetUserTabItem
        /// </summary>
        /// <param name="userIndex">The userIndex<see cref="int"/></param>
        /// <param name="test">The test<see cref="WideBandTympanometry"/></param>
        /// <returns>The <see cref="object"/></returns>
        private object GetUserTabItem(int userIndex, WideBandTympanometry test)
        {
            // Maps index 1, 2 or 3 to the matching tab's Item. A null test, a missing tab or any
            // other index yields null; for example, userIndex 4 returns null.
            if (test == null)
                return null;

            if (userIndex == 1)
                return test.WBUserTab1?.Item;

            if (userIndex == 2)
                return test.WBUserTab2?.Item;

            if (userIndex == 3)
                return test.WBUserTab3?.Item;

            return null;
        }

        /// <summary>
        /// The FindWideBandTympanometryTest
        /// </summary>
        /// <param name="session">The session<see cref="Session"/></param>
        /// <returns>The <see cref="WideBandTympanometry"/></returns>
        private WideBandTympanometry FindWideBandTympanometryTest(IxtadorCore.Domain.ModelEntities.Session session)
        {
            // The predicate matches the configured ear; callers treat a null result as no
            // wide-band test for that ear.
            return session.FindTest<WideBandTympanometry>((t) => Equals(t.Ear, configurationHolder.Principal.Layout));
        }

        /// <summary>
        /// The SetUpUserChartsVisibility
        /// </summary>
        /// <param name="session">The session<see cref="Session"/></param>
        private void SetUpUserChartsVisibility(IxtadorCore.Domain.ModelEntities.Session session)
        {
            // A lighter counterpart of UpdateData, run on a configuration SubTestType change. It
            // sets only the chart flags and, when no test exists, clears the wide-band charts and
            // the detail. Legends and the tymp view models are not refreshed here.
            WideBandTympanometry widebandTympanometry = FindWideBandTympanometryTest(session);

            if (widebandTympanometry == null)
            {
                wbtChartViewModelProperty.Value.UpdateData(null, UserIndex);
                absorbanceChartViewModelProperty.Value.UpdateData(null, UserIndex);
                diffChartViewModelProperty.Value.UpdateData(null, UserIndex);
                widebandDetailViewModelProperty.Value.UpdateData(null);
                // Without a test, the WBT chart flag is set true regardless of DisplayGraph.
                IsWBTChartDisplay = true;
                IsAbsorbanceChartDisplay = false;
                IsDiffChartDisplay = false;
                IsTympChartDisplay = false;
                return;
            }

            if (UserIndex == 1)
            {
                WideBandSubTestType widebandSubTestType = widebandTympanometry.WBUserTab1?.WideBandSubTestType;

                if (widebandSubTestType != null)
                {
                    IsWBTChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.WBT) && DisplayGraph;
                    IsAbsorbanceChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Absorbance) && DisplayGraph;
                    IsDiffChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Diff) && DisplayGraph;
                    IsTympChartDisplay = (Equals(widebandSubTestType, WideBandSubTestType.WBStandard226) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard678) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard800) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard1000)) && DisplayGraph;
                }
                else
                {
                    // When the tab has no sub-test type, the WBT chart is shown only if this view
                    // model's own SubTestType is UserTab1 and DisplayGraph is on. UpdateData's
                    // matching branch shows it without either condition.
                    IsWBTChartDisplay = Equals(SubTestType, WideBandSubTestType.UserTab1) && DisplayGraph;
                    IsAbsorbanceChartDisplay = false;
                    IsDiffChartDisplay = false;
                    IsTympChartDisplay = false;
                }
            }
            else if (UserIndex == 2)
            {
                WideBandSubTestType widebandSubTestType = widebandTympanometry.WBUserTab2?.WideBandSubTestType;

                if (widebandSubTestType != null)
                {
                    IsWBTChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.WBT) && DisplayGraph;
                    IsAbsorbanceChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Absorbance) && DisplayGraph;
                    IsDiffChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Diff) && DisplayGraph;
                    IsTympChartDisplay = (Equals(widebandSubTestType, WideBandSubTestType.WBStandard226) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard678) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard800) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard1000)) && DisplayGraph;
                }
                else
                {
                    // Same fallback for tab 2, keyed on UserTab2.
                    IsWBTChartDisplay = Equals(SubTestType, WideBandSubTestType.UserTab2) && DisplayGraph;
                    IsAbsorbanceChartDisplay = false;
                    IsDiffChartDisplay = false;
                    IsTympChartDisplay = false;
                }
            }
            else if (UserIndex == 3)
            {
                WideBandSubTestType widebandSubTestType = widebandTympanometry.WBUserTab3?.WideBandSubTestType;

                if (widebandSubTestType != null)
                {
                    IsWBTChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.WBT) && DisplayGraph;
                    IsAbsorbanceChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Absorbance) && DisplayGraph;
                    IsDiffChartDisplay = Equals(widebandSubTestType, WideBandSubTestType.Diff) && DisplayGraph;
                    IsTympChartDisplay = (Equals(widebandSubTestType, WideBandSubTestType.WBStandard226) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard678) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard800) ||
                                         Equals(widebandSubTestType, WideBandSubTestType.WBStandard1000)) && DisplayGraph;
                }
                else
                {
                    // Same fallback for tab 3, keyed on UserTab3.
                    IsWBTChartDisplay = Equals(SubTestType, WideBandSubTestType.UserTab3) && DisplayGraph;
                    IsAbsorbanceChartDisplay = false;
                    IsDiffChartDisplay = false;
                    IsTympChartDisplay = false;
                }
            }
        }

        /// <summary>
        /// The OnPrincipalsPropertiesChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="PropertyChangedEventArgs"/></param>
        public void OnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender may not be a WideBandGraphConfiguration. nameof still yields
            // "SubTestType", so the chart flags are recomputed for that change even before the
            // null check below.
            var configuration = sender as WideBandGraphConfiguration;

            if (Equals(e.PropertyName, nameof(configuration.SubTestType)))
            {
                SetUpUserChartsVisibility(dataProvider?.Session);
            }

            if (configuration == null)
                return;

            // IsDisplay is recomputed on every configuration property change, not only on
            // SubTestType. It is true only while the configuration's selected sub-test equals this
            // tab's SubTestType; for example, configuration UserTab2 with this SubTestType
            // UserTab2 gives true, while UserTab1 gives false.
            IsDisplay = Equals(configuration.SubTestType, SubTestType);

            RaisePropertyChangedEvent(IsDisplayPropertyName);
        }

        /// <summary>
        /// The Dispose
        /// </summary>
        public void Dispose()
        {
            // Detaches the handlers attached in the constructor, so the shared configuration
            // objects stop calling into this instance.
            reportConfigurationHolder.Principal.PropertyChanged -= ReportConfiguration_PropertyChanged;
            if (configurationHolder != null)
            {
                configurationHolder.Remove((p) => p.Layout, (sender, args) =>
                    {
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.WBTChartViewModel.Ear));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.AbsorbanceChartViewModel.Ear));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.DiffChartViewModel.Ear));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.TympChartViewModel.Ear));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.TympChartViewModel.DisplayWideBandPeakIndicator));
                        RaisePropertyChangedEvent(GetPropertyName((x) => x.WideBandDetailViewModel.Ear));
                    });

                // The configuration-change and option handlers are removed only while
                // configurationHolder exists.
                configurationHolder.PrincipalsPropertiesChanged -= OnPrincipalsPropertiesChanged;
                configurationHolder.Principal.WideBandGraphOptions.WideBandTympanometryGraph.PropertyChanged -= WideBandGraphOptions_PropertyChanged;
                configurationHolder.Principal.WideBandGraphOptions.WideBandTympInformation.PropertyChanged -= WideBandTympInformation_PropertyChanged;
            }

            reportConfigurationHolder.Principal.PropertyChanged -= ReportConfiguration_PropertyChanged;
            displayGraphHolder.Remove((p) => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName((x) => x.DisplayGraph));
            });
            displayDetailHolder.Remove((p) => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName((x) => x.DisplayTympDetail));
            });

            // Unsubscribes only in the case where the constructor subscribed, that is, when the
            // provider was an ISuiteDataProvider.
            if (suiteDataProvider != null)
            {
                suiteDataProvider.Config.TympanometryConfiguration.PropertyChanged -= TympanometryConfiguration_PropertyChanged;
            }

            // The holders and the property factory are disposed last, after every handler has been
            // removed from their principals.
            configurationHolder?.Dispose();
            reportConfigurationHolder?.Dispose();
            displayGraphHolder?.Dispose();
            displayDetailHolder?.Dispose();
            optionHolders.Clear();
            propertyFactory?.Dispose();
        }
    }
}
