/*
 * Builds a report component for the perforated eustachian tube function (ETF) tympanometry test of
 * the ear chosen by the configuration's Layout. The constructor wraps the configuration in
 * holders. It subscribes to Layout and option selection changes, then creates a chart and a detail
 * child view model, each loaded with the session test whose Ear equals Layout. Timebase and
 * maximum pressure live in factory properties that UpdateData fills from that same test, so their
 * changes reach OnPropertyChangedEvent. Dispose tears down the children and holders, and disposes
 * the configuration itself only outside design mode.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.ETF;

namespace ValbeLia.SyteRio.Views
{
    /// <summary>
    ///     View model for the IXTADOR tympanometry
    /// </summary>
    public class EtfPerforatedComponentViewModel : ReportComponentViewModel
    {
        #region Fields
        /// <summary>
        ///     Timebase name
        /// </summary>
        public static readonly string TimeBasePropertyName = TypeUtil.GetPropertyName((EtfPerforatedComponentViewModel x) => x.Timebase);

        /// <summary>
        ///     Maximum pressure name
        /// </summary>
        public static readonly string MaximumPressuredPropertyName = TypeUtil.GetPropertyName((EtfPerforatedComponentViewModel x) => x.MaximumPressure);

        /// <summary>
        /// Names passed to the property factory below, so change events for the chart and detail
        /// view models carry these property names.
        /// </summary>
        private static readonly string EtfPerforatedChartViewModelPropertyName = GetPropertyName(x => x.EtfPerforatedChartViewModel);
        private static readonly string EarDetailViewModelPropertyName = GetPropertyName(x => x.EarDetailViewModel);

        /// <summary>
        /// Wraps the configuration so handlers can be attached to single configuration properties,
        /// such as Layout, by expression.
        /// </summary>
        private readonly PrincipalHolder<EtfPerforatedConfiguration> configurationHolder;

        private readonly Property<Millisecond> timebaseProperty;
        private readonly Property<Pressure> maximumPressureProperty;
        private readonly Property<EtfPerforatedChartViewModel> etfPerforatedChartViewModelProperty;
        private readonly Property<EtfPerforatedDetailViewModel> earDetailViewModelProperty;
        /// <summary>
        /// Source of the Session that every test lookup in this class reads on each call; it is not
        /// cached, so later session changes are seen on the next lookup.
        /// </summary>
        private readonly IDataProvider dataProvider;
        private PropertyFactory<EtfPerforatedComponentViewModel> propertyFactory;
        private List<PrincipalHolder<Option>> optionHolders;
        private PrincipalHolder<Option> displayGraphHolder;
        private PrincipalHolder<Option> displayTableHolder;

        /// <summary>
        /// Every chart view model created by CreateEtfPerforatedViewModel is added here so Dispose
        /// can walk them.
        /// </summary>
        private List<EtfPerforatedChartViewModel> viewModelList;
        private List<EtfPerforatedDetailViewModel> detailViewModelList;
        #endregion


        #region Constructors
        public EtfPerforatedComponentViewModel(EtfPerforatedConfiguration configuration, IDataProvider dataProvider, bool designMode = false)
        {
            // Design mode holds if either the data provider reports design time or the caller
            // passes true.
            this.designMode = dataProvider.IsDesignTime | designMode;

            this.dataProvider = dataProvider;

            var session = dataProvider.Session;

            configurationHolder = new PrincipalHolder<EtfPerforatedConfiguration>(configuration);

            // A Layout change looks up timebase, maximum pressure and the table's test again for
            // the new ear (the chart looks up its own on a Layout change), then raises EarHeader.
            configurationHolder.Add((p => p.Layout), (sender, args) => {
                UpdateData();
                // The result is null when there is no session or no test for the new ear, and it
                // is passed on to the detail view model unchanged.
                var layoutTest = dataProvider.Session?.FindTest((IxtadorTympanometry.Domain.ModelEntities.EtfPerforatedTympanometry x)
                    => Equals(x.Ear, configurationHolder.Principal.Layout));
                EarDetailViewModel?.UpdateData(layoutTest);
                RaisePropertyChangedEvent(GetPropertyName((EtfPerforatedComponentViewModel p) => p.EarHeader)); });

            // EtfGraphEnabled reads the option straight from the configuration, so this holder
            // turns IsSelected changes into an EtfGraphEnabled notification; the table holder does
            // the same for EtfTableEnabled.
            displayGraphHolder = new PrincipalHolder<Option>(configurationHolder.Principal.PerforatedOptions.EtfGraph);
            displayGraphHolder.Add((p => p.IsSelected),
                (sender, args) => RaisePropertyChangedEvent(GetPropertyName((EtfPerforatedComponentViewModel p) => p.EtfGraphEnabled)));
            displayTableHolder = new PrincipalHolder<Option>(configurationHolder.Principal.PerforatedOptions.EtfTable);
            displayTableHolder.Add((p => p.IsSelected),
                (sender, args) => RaisePropertyChangedEvent(GetPropertyName((EtfPerforatedComponentViewModel p) => p.EtfTableEnabled)));

            optionHolders = new List<PrincipalHolder<Option>>() { displayTableHolder, displayGraphHolder };
            // The lists must exist before the Create calls below, which add to them.
            viewModelList = new List<EtfPerforatedChartViewModel>();
            detailViewModelList = new List<EtfPerforatedDetailViewModel>();
            // Every property made by this factory reports value changes through
            // OnPropertyChangedEvent, so assigning timebaseProperty.Value in UpdateData raises a
            // change for Timebase.
            propertyFactory = new PropertyFactory<EtfPerforatedComponentViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(EtfPerforatedChartViewModelPropertyName, out etfPerforatedChartViewModelProperty,
                CreateEtfPerforatedViewModel(configurationHolder.Principal, session));

            propertyFactory.CreateProperty(EarDetailViewModelPropertyName, out earDetailViewModelProperty,
                CreateDetailViewModel(configurationHolder.Principal, session));

            // These start without a value; they must be created before the UpdateData call below,
            // which assigns them.
            propertyFactory.CreateProperty(TimeBasePropertyName, out timebaseProperty);
            propertyFactory.CreateProperty(MaximumPressuredPropertyName, out maximumPressureProperty);

            // Loads timebase and maximum pressure for the current ear; later Layout changes
            // refresh them through the handler above.
            UpdateData();
        }

        #endregion


        #region Properties
        /// <summary>
        ///     Returns view model for the graph
        /// </summary>
        public EtfPerforatedChartViewModel EtfPerforatedChartViewModel => etfPerforatedChartViewModelProperty.Value;

        /// <summary>
        /// Returns the table view model created in the constructor for the current ear.
        /// </summary>
        public EtfPerforatedDetailViewModel EarDetailViewModel => earDetailViewModelProperty.Value;

        /// <summary>
        /// Reads the live option each time, so it changes whenever the option is toggled; the
        /// holder handlers raise the notification.
        /// </summary>
        public bool EtfGraphEnabled => configurationHolder.Principal.PerforatedOptions.EtfGraph.IsSelected;
        public bool EtfTableEnabled => configurationHolder.Principal.PerforatedOptions.EtfTable.IsSelected;


        /// <summary>
        ///     Name of the ear
        /// </summary>
        public string EarHeader => configurationHolder.Principal.Layout.LinguaFranca;

        /// <summary>
        ///     Text value for the time base
        /// </summary>
        public string Timebase
            =>
                (timebaseProperty.Value == null)
                    ? string.Empty
                    : timebaseProperty.Value.Seconds.ToString(System.Globalization.CultureInfo.CurrentCulture);




        /// <summary>
        /// Null when UpdateData found no matching test, or there was no session.
        /// </summary>
        public Pressure MaximumPressure
        {
            get { return maximumPressureProperty.Value; }
        }

        #endregion


        #region Methods
        /// <summary>
        /// Builds a chart view model, loads it with the test whose Ear equals the configuration's
        /// Layout, and records it in viewModelList for disposal. A null session gives a null test.
        /// </summary>
        private EtfPerforatedChartViewModel CreateEtfPerforatedViewModel(EtfPerforatedConfiguration etfPerforatedConfiguration, Session session)
        {
            var viewModel =new EtfPerforatedChartViewModel(etfPerforatedConfiguration, dataProvider);

            var test = session?.FindTest((IxtadorTympanometry.Domain.ModelEntities.EtfPerforatedTympanometry x)
                => Equals(x.Ear, configurationHolder.Principal.Layout));
            viewModel.UpdateData(test);
            viewModelList.Add(viewModel);
            return viewModel;
        }


        /// <summary>
        /// Same as CreateEtfPerforatedViewModel, but builds the table view model and records it in
        /// detailViewModelList.
        /// </summary>
        private EtfPerforatedDetailViewModel CreateDetailViewModel(EtfPerforatedConfiguration etfPerforatedConfiguration, Session session)
        {
            var viewModel =new EtfPerforatedDetailViewModel(etfPerforatedConfiguration, dataProvider);

            var test = session?.FindTest((IxtadorTympanometry.Domain.ModelEntities.EtfPerforatedTympanometry x)
                => Equals(x.Ear, configurationHolder.Principal.Layout));
            viewModel.UpdateData(test);
            detailViewModelList.Add(viewModel);
            return viewModel;
        }

        /// <summary>
        ///     Captures the name of the property from the given lambda expression
        /// </summary>
        /// <param name="propertyExpression">Expression that returns the property</param>
        /// <returns>Property name</returns>
        private static string GetPropertyName(Expression<Func<EtfPerforatedComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Looks up the session test for the current Layout ear and copies its Timebase and
        /// MaximumPressure. If the session is null or no test matches, both become null and
        /// Timebase then shows an empty string.
        /// </summary>
        private void UpdateData()
        {
            var session = dataProvider.Session;

            var test = session?.FindTest((IxtadorTympanometry.Domain.ModelEntities.EtfPerforatedTympanometry x)
                => Equals(x.Ear, configurationHolder.Principal.Layout));
            // Assigning through the factory property raises the change event, so bound views
            // refresh without an explicit RaisePropertyChangedEvent.
            timebaseProperty.Value = test?.Timebase;
            maximumPressureProperty.Value = test?.MaximumPressure;
        }

        /// <summary>
        /// Unhooks the configuration and option handlers, disposes the child view models and
        /// holders, then disposes the configuration outside design mode, the tracked view models
        /// and the property factory, and finally the base class.
        /// </summary>
        public override void Dispose()
        {
            configurationHolder.Remove((p => p.Layout), (sender, args) => {
                RaisePropertyChangedEvent(GetPropertyName((EtfPerforatedComponentViewModel p) => p.EarHeader)); });

            displayGraphHolder.Remove((p => p.IsSelected),
                (sender, args) => RaisePropertyChangedEvent(GetPropertyName((EtfPerforatedComponentViewModel p) => p.EtfGraphEnabled)));

            displayTableHolder.Remove((p => p.IsSelected),
                (sender, args) => RaisePropertyChangedEvent(GetPropertyName((EtfPerforatedComponentViewModel p) => p.EtfTableEnabled)));

            EtfPerforatedChartViewModel?.Dispose();
            EarDetailViewModel?.Dispose();

            configurationHolder?.Dispose();
            displayGraphHolder?.Dispose();
            displayTableHolder?.Dispose();
            optionHolders.ForEach(o => { o?.Dispose(); });
            optionHolders?.Clear();

            // In design mode the configuration object is left undisposed; outside it, this
            // component disposes the configuration it was given.
            if (!designMode)
            {
                configurationHolder?.Principal?.Dispose();
            }

            foreach (var viewModel in viewModelList)
            { viewModel?.Dispose(); }
            detailViewModelList.Clear();


            foreach (var viewModel in detailViewModelList)
            { viewModel?.Dispose(); }
            detailViewModelList.Clear();

            // The property factory is disposed after the child view models, just before the base
            // class.
            propertyFactory.Dispose();
            base.Dispose();
        }

        #endregion

    }
}
