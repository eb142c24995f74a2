/*
 * Presents one ear's ETF intact tympanometry test in a report: the configuration's Layout picks
 * the ear and its ProbeTone the probe tone, and the test FindTest returns for both feeds a chart
 * view model and a detail table view model. The constructor wraps the configuration, its two
 * display options and the found test in PrincipalHolder objects whose callbacks raise
 * property-changed events for the header and enable properties. Both child view models live in
 * Property objects made by a PropertyFactory that is given OnPropertyChangedEvent. Dispose
 * releases the holders and the graph configuration, and outside design mode the configuration too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.SyteRio.Views;

public class EtfIntactComponentViewModel : ReportComponentViewModel
{
    /// <summary>
    /// Every test lookup reads Layout and ProbeTone through this holder's Principal, so it must be
    /// assigned before either Create method runs.
    /// </summary>
    private readonly PrincipalHolder<EtfIntactConfiguration> configurationHolder;
    /// <summary>
    /// Principal is null when the session is null or no test matched; the header getters below
    /// check for that.
    /// </summary>
    private readonly PrincipalHolder<EtfIntactTympanometry> etfTympanometryHolder;

    /// <summary>
    /// Computed once for the type and used as the key when the chart property is created.
    /// </summary>
    private static readonly string TymanogramViewModelPropertyName =
        GetPropertyName(x => x.TympanogramViewModel);

    private readonly Property<TympanometryChartViewModel> tympanogramViewModelProperty;

    private static readonly string
        EarDetailViewModelPropertyName = GetPropertyName(x => x.EarDetailViewModel);

    private readonly Property<TympanometryDetailViewModel> earDetailViewModel;

    /// <summary>
    /// Types the lambda against this class, so property names come from members checked at compile
    /// time.
    /// </summary>
    private static string GetPropertyName(System.Linq.Expressions.Expression<Func<EtfIntactComponentViewModel, object>> propertyExpression)
    {
        return TypeUtil.GetPropertyName(propertyExpression);
    }

    public TympanometryChartViewModel TympanogramViewModel => tympanogramViewModelProperty.Value;
    public TympanometryDetailViewModel EarDetailViewModel => earDetailViewModel.Value;

    /// <summary>
    /// Reads the live option on each call; displayGraphHolder raises the change event for it.
    /// </summary>
    public bool EtfGraphEnabled => configurationHolder.Principal.IntactOptions.EtfGraph.IsSelected;
    public bool EtfTableEnabled => configurationHolder.Principal.IntactOptions.EtfTable.IsSelected;

    private readonly IDataProvider dataProvider;
    /// <summary>
    /// Holds the same two option holders as the fields below, so Dispose can release them in one
    /// pass.
    /// </summary>
    private List<PrincipalHolder<Option>> optionPrincipalHolders;
    private PropertyFactory<EtfIntactComponentViewModel> propertyFactory;
    private PrincipalHolder<Option> displayGraphHolder;
    private PrincipalHolder<Option> displayTableHolder;
    private TympanometryGraphConfiguration tympanometryConfiguration;

    public EtfIntactComponentViewModel(
        EtfIntactConfiguration configuration,
        IDataProvider dataProvider,
        bool designMode = false)
    {
        this.dataProvider = dataProvider;
        // Non-short-circuit OR: design mode is on if either the provider reports design time or
        // the caller asks for it, and Dispose then leaves the configuration undisposed.
        this.designMode = dataProvider.IsDesignTime | designMode;

        configurationHolder = new PrincipalHolder<EtfIntactConfiguration>(configuration);
        // A Layout change looks up the new ear's test again for the graph, the table and the
        // admittance header, then raises EarHeader.
        configurationHolder.Add(p => p.Layout, (sender, args) =>
        {
            // The shared graph configuration is updated first, because the replacement detail view
            // model is built from it and would otherwise show the old ear.
            tympanometryConfiguration.Layout = configurationHolder.Principal.Layout;
            etfTympanometryHolder.Principal = dataProvider.Session?.FindTest<EtfIntactTympanometry>(x =>
                Equals(x.Ear, configurationHolder.Principal.Layout) && Equals(x.ProbeTone, configurationHolder.Principal.ProbeTone));
            TympanogramViewModel.UpdateData(etfTympanometryHolder.Principal, false);
            // The old detail view model is disposed before its replacement is assigned to the
            // property.
            EarDetailViewModel.Dispose();
            earDetailViewModel.Value = CreateDetailViewModel(tympanometryConfiguration, dataProvider.Session);
            RaisePropertyChangedEvent(GetPropertyName(x => x.EarHeader));
        });
        configurationHolder.Add(p => p.ProbeTone, (sender, args) =>
            RaisePropertyChangedEvent(GetPropertyName(x => x.ProbeToneHeader)));

        // Each option holder watches IsSelected and re-raises it as the matching enable property.
        displayGraphHolder = new PrincipalHolder<Option>(configurationHolder.Principal.IntactOptions.EtfGraph);
        displayGraphHolder.Add(p => p.IsSelected, (sender, args) =>
            RaisePropertyChangedEvent(GetPropertyName(x => x.EtfGraphEnabled)));

        displayTableHolder = new PrincipalHolder<Option>(configurationHolder.Principal.IntactOptions.EtfTable);
        displayTableHolder.Add(p => p.IsSelected, (sender, args) =>
            RaisePropertyChangedEvent(GetPropertyName(x => x.EtfTableEnabled)));

        // One graph configuration is shared by the chart and the detail view model, and the Layout
        // handler changes it in place.
        tympanometryConfiguration = new TympanometryGraphConfiguration
        {
            Layout = configurationHolder.Principal.Layout,
            ProbeTone = configurationHolder.Principal.ProbeTone,
        };

        var session = dataProvider.Session;
        propertyFactory = new PropertyFactory<EtfIntactComponentViewModel>(OnPropertyChangedEvent);
        // Both Create methods read configurationHolder, which is already set by this point.
        propertyFactory.CreateProperty(
            TymanogramViewModelPropertyName,
            out tympanogramViewModelProperty,
            CreateTympanogramViewModel(
                tympanometryConfiguration,
                session));
        propertyFactory.CreateProperty(
            EarDetailViewModelPropertyName,
            out earDetailViewModel,
            CreateDetailViewModel(
                tympanometryConfiguration,
                session));

        // The test is looked up here using the configuration as given. A later ProbeTone change
        // raises the header event only; it does not re-select this test, the chart or the detail
        // table.
        var tympanometry = dataProvider.Session?.FindTest<EtfIntactTympanometry>(x =>
            Equals(x.Ear, configuration.Layout) && Equals(x.ProbeTone, configuration.ProbeTone));
        // Wrapped so a change to the test's AdmittanceStatusLabel re-raises
        // AdmittanceStatusHeader.
        etfTympanometryHolder = new PrincipalHolder<EtfIntactTympanometry>(
            tympanometry);
        etfTympanometryHolder.Add(p => p.AdmittanceStatusLabel, (sender, args) =>
            RaisePropertyChangedEvent(GetPropertyName(x => x.AdmittanceStatusHeader)));

        optionPrincipalHolders = new List<PrincipalHolder<Option>> { displayGraphHolder, displayTableHolder };
    }

    /// <summary>
    /// Finds the test whose Ear equals Layout and whose ProbeTone matches; a null session passes a
    /// null test to UpdateData.
    /// </summary>
    private TympanometryChartViewModel CreateTympanogramViewModel(
        TympanometryGraphConfiguration tympanometryConfiguration,
        Session session)
    {
        var tympanogramViewModel = new TympanometryChartViewModel(tympanometryConfiguration);
        var tympanometry = session?.FindTest<EtfIntactTympanometry>(x =>
            Equals(x.Ear, configurationHolder.Principal.Layout) &&
            Equals(x.ProbeTone, configurationHolder.Principal.ProbeTone));
        tympanogramViewModel.UpdateData(tympanometry, false);
        return tympanogramViewModel;
    }

    private TympanometryDetailViewModel CreateDetailViewModel(
        TympanometryGraphConfiguration tympanometryConfiguration,
        Session session)
    {
        // Casting null to Ear selects the constructor overload whose last parameter is an Ear.
        var outDetailViewModel =
            new TympanometryDetailViewModel(tympanometryConfiguration, dataProvider, true, (Ear)null);

        var tympanometry = session?.FindTest<EtfIntactTympanometry>(x =>
            Equals(x.Ear, configurationHolder.Principal.Layout) &&
            Equals(x.ProbeTone, configurationHolder.Principal.ProbeTone));

        // The other ear's test is fetched only to check its OriginatingDevice below.
        var otherEarTympanometry = session?.FindTest<EtfIntactTympanometry>(x =>
            Equals(x.Ear, EarUtil.GetOtherEar(configurationHolder.Principal.Layout)) &&
            Equals(x.ProbeTone, configurationHolder.Principal.ProbeTone));

        var pressureRate = tympanometry?.PressureRate;

        // Null when there is no test or it has no pressure rate.
        outDetailViewModel.SweepRateString = pressureRate?.GetMonikerWithoutUnit(pressureRate.Moniker);
        outDetailViewModel.SweepRateStringLine2 = string.Empty;
        outDetailViewModel.SweepRateStringLine3 = string.Empty;

        outDetailViewModel.ProbeToneString = tympanometry?.ProbeTone != null
            ? tympanometry.ProbeTone.ToString()
            : string.Empty;
        outDetailViewModel.ProbeToneStringLine2 = string.Empty;
        outDetailViewModel.ProbeToneStringLine3 = string.Empty;

        outDetailViewModel.Line2HasData = false;
        outDetailViewModel.Line3HasData = false;

        if (tympanometry != null && tympanometry.Lines.Count() > 1)
        {
            outDetailViewModel.ProbeToneStringLine2 = outDetailViewModel.ProbeToneString;
            outDetailViewModel.SweepRateStringLine2 = outDetailViewModel.SweepRateString;
            outDetailViewModel.Line2HasData = true;
        }

        if (tympanometry != null && tympanometry.Lines.Count() > 2)
        {
            outDetailViewModel.ProbeToneStringLine3 = outDetailViewModel.ProbeToneString;
            outDetailViewModel.SweepRateStringLine3 = outDetailViewModel.SweepRateString;
            outDetailViewModel.Line3HasData = true;
        }

        // The last UpdateData argument is false when either ear's test exists without an
        // OriginatingDevice, and true otherwise, including when neither test was found.
        if ((tympanometry != null && tympanometry.OriginatingDevice == null) ||
            (otherEarTympanometry != null && otherEarTympanometry.OriginatingDevice == null))
        {
            outDetailViewModel.UpdateData(tympanometry, 3, false, true, false);
        }
        else
        {
            outDetailViewModel.UpdateData(tympanometry, 3, false, true, true);
        }

        // The gradient and type columns are hidden in this table.
        outDetailViewModel.DisplayGradientColumn(false);
        outDetailViewModel.ShowTypeColumn = false;
        return outDetailViewModel;
    }

    /// <summary>
    /// Follows Layout; the Layout handler raises its change event.
    /// </summary>
    public string EarHeader => configurationHolder.Principal.Layout.LinguaFranca;

    /// <summary>
    /// Empty when no test matched at construction or at the last Layout change.
    /// </summary>
    public string AdmittanceStatusHeader
    {
        get
        {
            if (etfTympanometryHolder.Principal != null)
            {
                return etfTympanometryHolder.Principal.AdmittanceStatusLabel;
            }

            return string.Empty;
        }
    }
    /// <summary>
    /// Follows ProbeTone; the ProbeTone callback raises its change event.
    /// </summary>
    public string ProbeToneHeader => configurationHolder.Principal.ProbeTone.LinguaFranca;

    /// <summary>
    /// Null when no test matched at construction or at the last Layout change.
    /// </summary>
    public PressureRate SweepRate
    {
        get
        {
            if (etfTympanometryHolder.Principal == null)
            {
                return null;
            }

            return etfTympanometryHolder.Principal.PressureRate;
        }
    }

    /// <summary>
    /// Always false, so this component never reports unsaved changes.
    /// </summary>
    public override bool IsChanged()
    {
        return false;
    }

    public override void Dispose()
    {
        configurationHolder.Remove(p => p.Layout, (sender, args) =>
            RaisePropertyChangedEvent(GetPropertyName(x => x.EarHeader)));
        configurationHolder.Remove(p => p.ProbeTone, (sender, args) =>
            RaisePropertyChangedEvent(GetPropertyName(x => x.ProbeToneHeader)));
        displayGraphHolder.Remove(p => p.IsSelected, (sender, args) =>
            RaisePropertyChangedEvent(GetPropertyName(x => x.EtfGraphEnabled)));
        displayTableHolder.Remove(p => p.IsSelected, (sender, args) =>
            RaisePropertyChangedEvent(GetPropertyName(x => x.EtfTableEnabled)));
        etfTympanometryHolder.Remove(p => p.AdmittanceStatusLabel, (sender, args) =>
            RaisePropertyChangedEvent(GetPropertyName(x => x.AdmittanceStatusHeader)));

        // The test holder and the two option holders are disposed, then the graph configuration,
        // then the configuration holder.
        etfTympanometryHolder?.Dispose();
        displayGraphHolder?.Dispose();
        displayTableHolder?.Dispose();

        tympanometryConfiguration?.Dispose();
        configurationHolder?.Dispose();
        optionPrincipalHolders.ForEach(o => o?.Dispose());
        optionPrincipalHolders?.Clear();

        // Outside design mode the configuration object itself is disposed; in design mode it stays
        // undisposed.
        if (!designMode)
        {
            configurationHolder?.Principal?.Dispose();
        }
        // The property factory is disposed before the base class cleans up.
        propertyFactory.Dispose();

        base.Dispose();
    }
}
