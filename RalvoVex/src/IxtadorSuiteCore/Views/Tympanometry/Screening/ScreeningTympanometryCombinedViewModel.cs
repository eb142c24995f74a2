/*
 * Builds a screening tympanometry screen from one screening configuration and a data provider: a
 * chart view model plus a detail view model and a reflex summary view model for each ear. The
 * configuration and three of its graph options are wrapped in holders whose callbacks raise change
 * notifications for the display flags, recompute whether the details column shows, and refresh
 * IsCombined when the layout changes. UpdateData, called once from the constructor, looks up the
 * right and left tests in the session by ear and probe tone and pushes them into the child view
 * models. If ShouldNotCombineData rejects the pair, it blanks the chart and both detail views
 * instead. Dispose releases the property factory, the configuration holder and the option holders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;


namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening
{
    public class ScreeningTympanometryCombinedViewModel : NotifyPropertyChanged, IDisposable
    {
        #region Fields

        private readonly Property<ScreeningChartViewModel> screeningGraphViewModelProperty;
        /// <summary>
        /// Each name constant is computed once, through GetPropertyName, from a lambda that selects
        /// the property, so raised names come from the property itself rather than a typed string.
        /// </summary>
        public static readonly string ScreeningGraphViewModelPropertyName = GetPropertyName(p => p.ScreeningGraphViewModel);

        private readonly Property<TympanometryDetailViewModel> rightTympanometryDetailViewModelProperty;
        public static readonly string RightTympanometryDetailViewModelPropertyName = GetPropertyName(p => p.RightTympanometryDetailViewModel);

        private readonly Property<TympanometryDetailViewModel> leftTympanometryDetailViewModelProperty;
        public static readonly string LeftTympanometryDetailViewModelPropertyName = GetPropertyName(p => p.LefTympanometryDetailViewModel);

        private readonly Property<ScreeningReflexSummaryViewModel> rightScreeningReflextSummaryViewModelProperty;
        public static readonly string RightScreeningReflexSummaryViewModelPropertyName = GetPropertyName(p => p.RightScreeningReflexSummaryViewModel);

        private readonly Property<ScreeningReflexSummaryViewModel> leftScreeningReflexSummaryViewModelProperty;
        public static readonly string LeftScreeningReflexSummaryViewModelPropertyName = GetPropertyName(p => p.LeftScreeningReflexSummaryViewModel);

        /// <summary>
        /// Backs IsCombined, which is true while the configuration's Layout is Ear.Both;
        /// OnPrincipalsPropertiesChanged keeps it current.
        /// </summary>
        private readonly Property<bool> isCombinedProperty;
        public static readonly string IsCombinedPropertyName = GetPropertyName(p => p.IsCombined);

        /// <summary>
        /// True when either the tympanometry information option or the reflex information option is
        /// selected; UpdateDisplayDetailsColumn recomputes it whenever either option changes.
        /// </summary>
        private readonly Property<bool> displayDetailsColumnProperty;
        public static readonly string DisplayDetailsColumnPropertyName = GetPropertyName(p => p.DisplayDetailsColumn);

        /// <summary>
        /// Creates the backing properties, routes their changes to OnPropertyChangedEvent, and is
        /// disposed in Dispose.
        /// </summary>
        private readonly PropertyFactory<ScreeningTympViewModel> propertyFactory;

        private readonly PrincipalHolder<ScreeningConfiguration> configurationHolder;
        /// <summary>
        /// Holds the three option holders created in the constructor so Dispose can release their
        /// subscriptions.
        /// </summary>
        private readonly List<PrincipalHolder<Option>> optionHolders;

        #endregion

        #region CTOR
        public ScreeningTympanometryCombinedViewModel(ScreeningConfiguration screeningConfiguration, IDataProvider dataProvider)
        {
            // ProbeTone and Session are read only here, so UpdateData keeps using these values
            // even if the configuration's probe tone changes later.
            ProbeTone = screeningConfiguration.ProbeTone;
            Session = dataProvider.Session;

            // The holder must exist before the option holders and CreateScreeningGraphViewModel,
            // because both read the configuration through configurationHolder.Principal.
            configurationHolder = new PrincipalHolder<ScreeningConfiguration>(principal: screeningConfiguration);
            configurationHolder.PrincipalsPropertiesChanged += OnPrincipalsPropertiesChanged;

            // DisplayGraph has no backing property and reads the option directly, so this callback
            // only has to announce that it changed.
            var tympanometryGraph = new PrincipalHolder<Option>(configurationHolder.Principal.ScreeningGraphOptions.TympanometryGraph);
            tympanometryGraph.Add((p) => p.IsSelected, (object sender, PropertyChangedEventArgs args) =>
                                                           RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayGraph)));

            var tympanometryDetail = new PrincipalHolder<Option>(configurationHolder.Principal.ScreeningGraphOptions.TympInformation);
            tympanometryDetail.Add(p => p.IsSelected, OnDisplayDetailHolderChanged);

            var reflex = new PrincipalHolder<Option>(configurationHolder.Principal.ScreeningGraphOptions.ReflexInformation);
            reflex.Add(p => p.IsSelected, OnDisplayReflexHolderChanged);

            optionHolders = new List<PrincipalHolder<Option>>
            {
                tympanometryGraph,
                tympanometryDetail,
                reflex
            };


            // Each ear gets its own configuration, built from the shared one with Layout fixed to
            // that ear, and its detail and reflex summary view models use it.
            var rightScreeningConfiguration = new ScreeningConfiguration(screeningConfiguration) { Layout = Ear.Right };
            var leftScreeningConfiguration = new ScreeningConfiguration(screeningConfiguration) { Layout = Ear.Left };

            propertyFactory = new PropertyFactory<ScreeningTympViewModel>(OnPropertyChangedEvent);
            // Building the chart loads its initial test through FindScreeningTympanometryTest,
            // which matches the configuration's current Layout and ProbeTone.
            propertyFactory.CreateProperty(ScreeningGraphViewModelPropertyName, out this.screeningGraphViewModelProperty, CreateScreeningGraphViewModel(dataProvider));
            propertyFactory.CreateProperty(RightTympanometryDetailViewModelPropertyName, out this.rightTympanometryDetailViewModelProperty, new TympanometryDetailViewModel(rightScreeningConfiguration, dataProvider, isEtf: false, ear: Ear.Right));
            propertyFactory.CreateProperty(LeftTympanometryDetailViewModelPropertyName, out this.leftTympanometryDetailViewModelProperty, new TympanometryDetailViewModel(leftScreeningConfiguration, dataProvider, isEtf: false, ear: Ear.Left));
            propertyFactory.CreateProperty(RightScreeningReflexSummaryViewModelPropertyName, out this.rightScreeningReflextSummaryViewModelProperty, new ScreeningReflexSummaryViewModel(rightScreeningConfiguration) { ReflexPhraseDisplay = true });
            propertyFactory.CreateProperty(LeftScreeningReflexSummaryViewModelPropertyName, out this.leftScreeningReflexSummaryViewModelProperty, new ScreeningReflexSummaryViewModel(leftScreeningConfiguration) { ReflexPhraseDisplay = true });
            // The initial values match what OnPrincipalsPropertiesChanged and
            // UpdateDisplayDetailsColumn would compute, so the flags start consistent with the
            // configuration.
            propertyFactory.CreateProperty(IsCombinedPropertyName, out isCombinedProperty, Equals(configurationHolder.Principal.Layout, Ear.Both));
            propertyFactory.CreateProperty(DisplayDetailsColumnPropertyName, out this.displayDetailsColumnProperty, (tympanometryDetail.Principal.IsSelected || reflex.Principal.IsSelected));

            // This must come after every CreateProperty call, because UpdateData reads all five
            // child view models through their properties.
            UpdateData();
        }

        #endregion

        #region Properties
        public ScreeningChartViewModel ScreeningGraphViewModel => this.screeningGraphViewModelProperty.Value;

        public TympanometryDetailViewModel RightTympanometryDetailViewModel => this.rightTympanometryDetailViewModelProperty.Value;

        public TympanometryDetailViewModel LefTympanometryDetailViewModel => this.leftTympanometryDetailViewModelProperty.Value;

        public ScreeningReflexSummaryViewModel RightScreeningReflexSummaryViewModel => this.rightScreeningReflextSummaryViewModelProperty.Value;

        public ScreeningReflexSummaryViewModel LeftScreeningReflexSummaryViewModel => this.leftScreeningReflexSummaryViewModelProperty.Value;

        /// <summary>
        /// The three Display flags read the live options instead of stored values; the holder
        /// callbacks set up in the constructor raise their notifications.
        /// </summary>
        public bool DisplayGraph => this.configurationHolder.Principal.ScreeningGraphOptions.TympanometryGraph.IsSelected;

        public bool DisplayTympDetail => this.configurationHolder.Principal.ScreeningGraphOptions.TympInformation.IsSelected;

        public bool DisplayReflex => this.configurationHolder.Principal.ScreeningGraphOptions.ReflexInformation.IsSelected;

        public bool DisplayDetailsColumn => this.displayDetailsColumnProperty.Value;

        public Session Session { get; }

        public ProbeTone ProbeTone { get; }

        /// <summary>
        /// The setter writes the backing property directly, and a later Layout change overwrites
        /// whatever value was set here.
        /// </summary>
        public bool IsCombined
        {
            get => this.isCombinedProperty.Value;
            set => this.isCombinedProperty.Value = value;
        }

        #endregion


        #region Behavior

        /// <summary>
        /// With no session the chart is returned without data; otherwise it is filled with the
        /// single test found for the configuration's layout and probe tone.
        /// </summary>
        private ScreeningChartViewModel CreateScreeningGraphViewModel(IDataProvider dataProvider)
        {
            var screeningGraphViewModel = new ScreeningChartViewModel(configurationHolder.Principal, dataProvider);

            if (Equals(dataProvider.Session, null))
            {
                return screeningGraphViewModel;
            }

            var screeningTympanometryTest = FindScreeningTympanometryTest(dataProvider.Session);
            screeningGraphViewModel.UpdateData(screeningTympanometryTest);
            return screeningGraphViewModel;
        }

        private ScreeningTympanometry FindScreeningTympanometryTest(Session dataProviderSession)
        {
            // When Layout is Ear.Both, a test matches only if its own Ear is Ear.Both, so per-ear
            // tests are not picked up here.
            return dataProviderSession.FindTest<ScreeningTympanometry>(t => Equals(t.Ear, configurationHolder.Principal.Layout) && Equals(t.ProbeTone, configurationHolder.Principal.ProbeTone));
        }

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ScreeningTympanometryCombinedViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Returns true only when both tests exist, the right test did not come from a TympStarPro,
        /// and the two ears' BaselineStatus values differ. Example: right test from another device
        /// with different baseline statuses on the two ears gives true; the same pair with the
        /// right test from a TympStarPro gives false, whatever the left test's device.
        /// </summary>
        public static bool ShouldNotCombineData(ScreeningTympanometry rightScreeningTympanometryTest, ScreeningTympanometry leftScreeningTympanometryTest)
        {
            if (Equals(rightScreeningTympanometryTest, null) || Equals(leftScreeningTympanometryTest, null))
            {
                return false;
            }

            var isDifferentDevice = !Equals(rightScreeningTympanometryTest.OriginatingDevice, TympanometerTypes.TympStarPro);
            var isDifferentBaselineStatus = !Equals(rightScreeningTympanometryTest.BaselineStatus, leftScreeningTympanometryTest.BaselineStatus);
            return isDifferentDevice && isDifferentBaselineStatus;
        }
        #region Summary Helper Method

        private void UpdateData()
        {
            // Tests are matched on ear and the ProbeTone captured at construction; with no session
            // both results are null.
            var rightScreeningTympanometryTest = Session?.FindTest<ScreeningTympanometry>(t => Equals(t.Ear, Ear.Right) && Equals(t.ProbeTone, ProbeTone));
            var leftScreeningTympanometryTest = Session?.FindTest<ScreeningTympanometry>(t => Equals(t.Ear, Ear.Left) && Equals(t.ProbeTone, ProbeTone));

            // The chart list holds right then left, and leaves out tests that are null or report
            // IsEmpty.
            var tympanometryTestsList = new List<IScreeningTympanometry<DiagnosticLine>>();

            if (!Equals(rightScreeningTympanometryTest, null) && !rightScreeningTympanometryTest.IsEmpty)
            {
                tympanometryTestsList.Add(rightScreeningTympanometryTest);
            }

            if (!Equals(leftScreeningTympanometryTest, null) && !leftScreeningTympanometryTest.IsEmpty)
            {
                tympanometryTestsList.Add(leftScreeningTympanometryTest);
            }

            // In this branch the chart gets an empty list and both detail views are reset with a
            // null test, while the reflex summaries and IsSessionFromNoah are left unchanged.
            if (ShouldNotCombineData(rightScreeningTympanometryTest, leftScreeningTympanometryTest))
            {
                var tympanometryTestEmptyList = new List<IScreeningTympanometry<DiagnosticLine>>();
                ScreeningGraphViewModel.UpdateData(tympanometryTestEmptyList);
                RightTympanometryDetailViewModel.UpdateData(null, 1, true);
                LefTympanometryDetailViewModel.UpdateData(null, 1, true);
                return;
            }

            ScreeningGraphViewModel.UpdateData(tympanometryTestsList);

            // Without a session the detail views keep whatever IsSessionFromNoah value they
            // already had.
            if (!Equals(Session, null))
            {
                RightTympanometryDetailViewModel.IsSessionFromNoah = Session.IsSessionFromNoah;
                LefTympanometryDetailViewModel.IsSessionFromNoah = Session.IsSessionFromNoah;
            }

            // When there is no right test, the null-conditional chain sets SweepRate,
            // SweepRateString and ProbeToneString to null.
            RightTympanometryDetailViewModel.SweepRate = rightScreeningTympanometryTest?.PressureRate;
            RightTympanometryDetailViewModel.SweepRateString = rightScreeningTympanometryTest?.PressureRate?.GetMonikerWithoutUnit(rightScreeningTympanometryTest?.PressureRate?.Moniker);
            RightTympanometryDetailViewModel.ProbeToneString = rightScreeningTympanometryTest?.ProbeTone?.ToString();
            // The flagged overload is used only when the test's original baseline status differs
            // from its current one; a null test makes both sides null, so it takes the plain
            // overload with null.
            if (!Equals(rightScreeningTympanometryTest?.OrigBaselineStatus, rightScreeningTympanometryTest?.BaselineStatus))
            {
                RightTympanometryDetailViewModel.UpdateData(rightScreeningTympanometryTest, true);
            }
            else
            {
                RightTympanometryDetailViewModel.UpdateData(rightScreeningTympanometryTest);
            }
            LefTympanometryDetailViewModel.SweepRate = leftScreeningTympanometryTest?.PressureRate;
            LefTympanometryDetailViewModel.SweepRateString = leftScreeningTympanometryTest?.PressureRate?.GetMonikerWithoutUnit(leftScreeningTympanometryTest?.PressureRate?.Moniker);
            LefTympanometryDetailViewModel.ProbeToneString = leftScreeningTympanometryTest?.ProbeTone?.ToString();
            if (!Equals(leftScreeningTympanometryTest?.OrigBaselineStatus, leftScreeningTympanometryTest?.BaselineStatus))
            {
                LefTympanometryDetailViewModel.UpdateData(leftScreeningTympanometryTest, true);
            }
            else
            {
                LefTympanometryDetailViewModel.UpdateData(leftScreeningTympanometryTest);
            }


            // The reflex summaries receive the tests even when they are empty, unlike the chart
            // list.
            RightScreeningReflexSummaryViewModel.UpdateData(rightScreeningTympanometryTest);
            LeftScreeningReflexSummaryViewModel.UpdateData(leftScreeningTympanometryTest);
        }
        #endregion

        #endregion

        #region EventHandler

        /// <summary>
        /// Senders that are not a ScreeningConfiguration are ignored, and only a Layout change has
        /// an effect: it sets IsCombined, so switching Layout to Ear.Both turns it true.
        /// </summary>
        public void OnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            var principal = sender as ScreeningConfiguration;

            if (Equals(principal, null))
            {
                return;
            }

            if (Equals(e.PropertyName, ScreeningConfiguration.LayoutPropertyName))
            {
                this.isCombinedProperty.Value = Equals(principal.Layout, Ear.Both);
            }

        }

        /// <summary>
        /// The specific display flag is announced first, then the shared column flag is recomputed,
        /// because it depends on this option too.
        /// </summary>
        private void OnDisplayDetailHolderChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayTympDetail));
            UpdateDisplayDetailsColumn();
        }

        private void OnDisplayReflexHolderChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayReflex));
            UpdateDisplayDetailsColumn();
        }

        /// <summary>
        /// The value is stored before the name is raised, so listeners that react to the
        /// notification read the updated flag.
        /// </summary>
        private void UpdateDisplayDetailsColumn()
        {
            this.displayDetailsColumnProperty.Value = this.configurationHolder.Principal.ScreeningGraphOptions.TympInformation.IsSelected
                                                      || this.configurationHolder.Principal.ScreeningGraphOptions.ReflexInformation.IsSelected;
            RaisePropertyChangedEvent(DisplayDetailsColumnPropertyName);
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// The property factory and configuration holder are null-checked, while optionHolders is
        /// assumed set. Clearing the list means a repeated call does not dispose the option holders
        /// again.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory?.Dispose();
            this.configurationHolder?.Dispose();
            this.optionHolders.ForEach(o => o.Dispose());
            this.optionHolders.Clear();
        }
        #endregion
    }
}
