/*
 * Top-level screening tympanometry view model. At construction it builds three child view models
 * (chart, tympanometry detail, reflex summary), and each is filled from the session test whose ear
 * and probe tone match the configuration. It exposes the configuration's three display options as
 * read-only flags and re-raises their change notifications through option holders that watch each
 * option's IsSelected. IsCombined is true when the layout is Ear.Both and is recomputed when the
 * configuration's Layout changes. Dispose releases the property factory, the configuration holder
 * and the option holders.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using System;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening
{
    /// <summary>
    /// View Model for screening tympanometry,
    /// handles setting screening configurations for tympanometry,
    /// acts as a top level main screening view model container
    /// </summary>
    public class ScreeningTympViewModel : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Names are resolved once and used both to create the backing properties and to raise
        /// their change events.
        /// </summary>
        public static readonly string ScreeningGraphViewModelPropertyName = GetPropertyName(p => p.ScreeningGraphViewModel);
        public static readonly string TympanometryDetailViewModelPropertyName = GetPropertyName(p => p.TympanometryDetailViewModel);
        public static readonly string ScreeningReflexSummaryViewModelPropertyName = GetPropertyName(p => p.ScreeningReflexSummaryViewModel);
        public static readonly string IsCombinedPropertyName = GetPropertyName(p => p.IsCombined);
        
        /// <summary>
        /// Set once at construction; nothing in this class replaces the child view models
        /// afterwards.
        /// </summary>
        private readonly ValbeLia.IxtadorCore.Framework.Property.Property<ScreeningChartViewModel> screeningGraphViewModelProperty;
        private readonly ValbeLia.IxtadorCore.Framework.Property.Property<TympanometryDetailViewModel> tympanometryDetailViewModelProperty;
        private readonly ValbeLia.IxtadorCore.Framework.Property.Property<ScreeningReflexSummaryViewModel> screeningReflexSummaryViewModelProperty;

        private readonly ValbeLia.IxtadorCore.Framework.Property.Property<bool> isCombinedProperty;
        private readonly PropertyFactory<ScreeningTympViewModel> propertyFactory;
        private readonly PrincipalHolder<ScreeningConfiguration> configurationHolder;
        /// <summary>
        /// Kept only so Dispose can release the option subscriptions.
        /// </summary>
        private readonly List<PrincipalHolder<Option>> optionHolders;

        public ScreeningTympViewModel(ScreeningConfiguration configuration, IDataProvider dataProvider)
        {
            configurationHolder = new PrincipalHolder<ScreeningConfiguration>(configuration);
            // Subscribed before the children are built; only Layout changes are acted on, in
            // OnPrincipalsPropertiesChanged.
            configurationHolder.PrincipalsPropertiesChanged += OnPrincipalsPropertiesChanged;

            // The Display* getters read the options directly and have no backing property, so
            // these holders supply their change notifications.
            var graphOptionHolder = new PrincipalHolder<Option>(configurationHolder.Principal.ScreeningGraphOptions.TympanometryGraph);
            graphOptionHolder.Add(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayGraph)));

            var tympInformationOptionHolder = new PrincipalHolder<Option>(configurationHolder.Principal.ScreeningGraphOptions.TympInformation);
            tympInformationOptionHolder.Add(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayTympDetail)));

            var reflexInformationOptionHolder = new PrincipalHolder<Option>(configurationHolder.Principal.ScreeningGraphOptions.ReflexInformation);
            reflexInformationOptionHolder.Add(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayReflex)));
            optionHolders = new List<PrincipalHolder<Option>> { graphOptionHolder, tympInformationOptionHolder, reflexInformationOptionHolder };

            propertyFactory = new PropertyFactory<ScreeningTympViewModel>();
            // Each factory method runs its own session lookup, so the matching test is searched
            // once per child view model.
            propertyFactory.CreateProperty(ScreeningGraphViewModelPropertyName, out screeningGraphViewModelProperty, CreateScreeningGraphViewModel(dataProvider));
            propertyFactory.CreateProperty(TympanometryDetailViewModelPropertyName, out tympanometryDetailViewModelProperty, CreateTympanometryDetailViewModel(dataProvider));
            propertyFactory.CreateProperty(ScreeningReflexSummaryViewModelPropertyName, out screeningReflexSummaryViewModelProperty, CreateScreeningReflexSummaryViewModel(dataProvider));
            // Seeded from the current layout; for example, Layout Ear.Both gives true and any
            // single ear gives false.
            propertyFactory.CreateProperty(IsCombinedPropertyName, out isCombinedProperty, Equals(configurationHolder.Principal.Layout, Ear.Both));
        }

        /// <summary>
        /// Graph view model that creates and displays a screening tympanometry graph
        /// </summary>
        public ScreeningChartViewModel ScreeningGraphViewModel
        {
            get { return screeningGraphViewModelProperty.Value; }
        }

        /// <summary>
        /// View model that displays tympanometry details or messages
        /// </summary>
        public TympanometryDetailViewModel TympanometryDetailViewModel
        {
            get { return tympanometryDetailViewModelProperty.Value; }
        }

        /// <summary>
        /// View model that displays screening reflex information
        /// </summary>
        public ScreeningReflexSummaryViewModel ScreeningReflexSummaryViewModel
        {
            get { return screeningReflexSummaryViewModelProperty.Value; }
        }

        /// <summary>
        /// If tymp is in combined configuration, refers to the actual
        /// user configuration is first set in the config bar
        /// </summary>
        public bool IsCombined
        {
            get { return isCombinedProperty.Value; }
            // OnPrincipalsPropertiesChanged sets this and then raises the change event itself.
            set { isCombinedProperty.Value = value; }
        }

        /// <summary>
        /// Toggle graph option in config bar
        /// </summary>
        public bool DisplayGraph
        {
            // Read live from the configuration on every call; nothing is cached.
            get { return configurationHolder.Principal.ScreeningGraphOptions.TympanometryGraph.IsSelected; }
        }

        /// <summary>
        /// Toggle tymp detail option in config bar
        /// </summary>
        public bool DisplayTympDetail
        {
            get { return configurationHolder.Principal.ScreeningGraphOptions.TympInformation.IsSelected; }
        }

        /// <summary>
        /// Toggle reflex details option in config bar
        /// </summary>
        public bool DisplayReflex
        {
            get { return configurationHolder.Principal.ScreeningGraphOptions.ReflexInformation.IsSelected; }
        }

        /// <summary>
        /// Method returns the name of the property as a string
        /// </summary>
        private static string GetPropertyName(Expression<Func<ScreeningTympViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<ScreeningTympViewModel>(propertyExpression);
        }

        /// <summary>
        /// Instantiate the screening graph
        /// </summary>
        private ScreeningChartViewModel CreateScreeningGraphViewModel(IDataProvider dataProvider)
        {
            var screeningViewModel = new ScreeningChartViewModel(configurationHolder.Principal, dataProvider);

            // With no session the chart is returned without data.
            if (dataProvider.Session == null) return screeningViewModel;

            var screeningTemp = FindScreeningTympanometryTest(dataProvider.Session);

            // May pass null when no session test matches the configured ear and probe tone.
            screeningViewModel.UpdateData(screeningTemp);

            return screeningViewModel;
        }

        /// <summary>
        /// Instantiate the tymp detail view
        /// </summary>
        private TympanometryDetailViewModel CreateTympanometryDetailViewModel(IDataProvider dataProvider)
        {
            var tympanometryDetailViewModel = new TympanometryDetailViewModel(configurationHolder.Principal,
                dataProvider, false);

            // Without a provider or session, the detail view keeps its defaults.
            if (dataProvider?.Session == null) return tympanometryDetailViewModel;

            // Find tymp test to display on the graph within this session
            var screeningTemp = FindScreeningTympanometryTest(dataProvider.Session);
            // A null ProbeTone leaves ProbeToneString null.
            if (screeningTemp == null) return tympanometryDetailViewModel;

            //If the test is not in the session, it cannot display any relevant data
            tympanometryDetailViewModel.ProbeToneString = screeningTemp.ProbeTone?.ToString();
            // Sweep rate text is the PressureRate moniker without its unit, or null when
            // PressureRate is null.
            tympanometryDetailViewModel.SweepRateString =
                screeningTemp.PressureRate?.GetMonikerWithoutUnit(screeningTemp.PressureRate?.Moniker);

            if (dataProvider.Session != null)
            {
                tympanometryDetailViewModel.IsSessionFromNoah = dataProvider.Session.IsSessionFromNoah;
            }

            // The extra true argument is passed only when BaselineStatus differs from
            // OrigBaselineStatus.
            if (!Equals(screeningTemp.BaselineStatus, screeningTemp.OrigBaselineStatus))
            {
                tympanometryDetailViewModel.UpdateData(screeningTemp, true);
            }
            else
            {
                tympanometryDetailViewModel.UpdateData(screeningTemp);
            }

            return tympanometryDetailViewModel;
        }

        /// <summary>
        /// Initialize screening reflex summary view model
        /// </summary>
        private ScreeningReflexSummaryViewModel CreateScreeningReflexSummaryViewModel(IDataProvider dataProvider)
        {
            // Construction alone already fills the summary with placeholder records through its
            // own UpdateData(null).
            var screeningReflexSummaryViewModel = new ScreeningReflexSummaryViewModel(configurationHolder.Principal);

            if (dataProvider?.Session == null) return screeningReflexSummaryViewModel;

            // Find tymp test to display on the graph within this session
            var screeningTemp = FindScreeningTympanometryTest(dataProvider.Session);

            // A null result leaves the summary showing placeholders only.
            screeningReflexSummaryViewModel.UpdateData(screeningTemp);

            return screeningReflexSummaryViewModel;
        }

        /// <summary>
        /// A test matches only if both its Ear equals the configured Layout and its ProbeTone
        /// equals the configured ProbeTone; with Layout Ear.Both, only a test whose Ear is Both
        /// qualifies.
        /// </summary>
        private ScreeningTympanometry FindScreeningTympanometryTest(Session dataProviderSession)
        {
            return dataProviderSession.FindTest((ScreeningTympanometry t) =>
                Equals(t.Ear, configurationHolder.Principal.Layout) &&
                Equals(t.ProbeTone, configurationHolder.Principal.ProbeTone));
        }

        public void OnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            var configuration = sender as ScreeningConfiguration;
            // Ignores senders that are not a ScreeningConfiguration and any property other than
            // Layout.
            if (configuration == null || !Equals(e.PropertyName, nameof(ScreeningConfiguration.Layout))) return;

            // For example, changing Layout to Ear.Both sets this to true, and changing it to a
            // single ear sets it to false.
            IsCombined = Equals(configuration.Layout, Ear.Both);
            RaisePropertyChangedEvent(IsCombinedPropertyName);
        }

        public void Dispose()
        {
            propertyFactory?.Dispose();
            configurationHolder?.Dispose();

            // The option holders are disposed and then removed from the list, so a later Dispose
            // call finds none to release.
            optionHolders.ForEach(o => o.Dispose()); optionHolders.Clear();
        }
    }
}
