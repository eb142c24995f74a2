/*
 * Exposes, for one ear, the speech-in-noise SNR loss averages of two groups and whether each
 * group's label is shown, for a view to bind to. The ear is fixed at construction from the
 * configuration layout. The averages are reread from the session's device audiometry data whenever
 * the held session raises a property change. Label and group visibility follow the configuration
 * and its show-labels option through event handlers, which are attached in the constructor and
 * detached in Dispose.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using EvnoVik;

public class BkbEarViewModel : ViewModel
{
    /// <summary>
    /// Wraps the provider's session; its PropertyChanged events trigger UpdateData, and this
    /// instance disposes it.
    /// </summary>
    private readonly PrincipalHolder<Session> sessionHolder;
    private SinGroupOptions showGroupOptions;
    private bool showGroup1Label;
    private bool showGroup2Label;

    /// <summary>
    /// Resolved once in the constructor from the configuration layout; no handler updates it
    /// afterwards, so a later layout change is not picked up.
    /// </summary>
    private readonly EarSide earSide;
    private readonly BkbSinConfiguration configuration;
    private SignalToNoiseRatio group1SnrLossAverage;
    private SignalToNoiseRatio group2SnrLossAverage;
    /// <summary>
    /// When true, Dispose leaves the configuration undisposed.
    /// </summary>
    private readonly bool designMode;

    /// <summary>
    /// Initializes a new instance of the <see cref="BkbEarViewModel" /> class.
    /// </summary>
    public BkbEarViewModel(BkbSinConfiguration configuration, IDataProvider dataProvider, bool designMode)
    {
        this.designMode = designMode;
        this.configuration = configuration;
        this.sessionHolder = new PrincipalHolder<Session>(dataProvider.Session);
        this.earSide = configuration.Layout.ToEar().ToShelbyEarSide();
        this.ShowGroupOptions = configuration.SinGroupOptions;
        this.ShowGroup1Label = configuration.ShowLabelsOptions.ShowLabels.IsSelected;
        // The group 2 label needs the show-labels option selected and both groups chosen; any
        // other group option hides it.
        this.showGroup2Label = configuration.ShowLabelsOptions.ShowLabels.IsSelected &&
                               Equals(configuration.SinGroupOptions, SinGroupOptions.Group1Group2);

        configuration.PropertyChanged += this.OnConfigurationPropertyChanged;
        configuration.ShowLabelsOptions.ShowLabels.PropertyChanged += this.OnShowLabelsChanged;
        this.sessionHolder.PropertyChanged += this.SessionHolderOnPropertyChanged;
        // Fills the averages from the current session at construction rather than waiting for the
        // first session change event.
        this.UpdateData();
    }

    public SignalToNoiseRatio Group1SnrLossAverage
    {
        get => this.group1SnrLossAverage;
        set => this.SetProperty(ref this.group1SnrLossAverage, value);
    }

    public SignalToNoiseRatio Group2SnrLossAverage
    {
        get =>this.group2SnrLossAverage;
        set => this.SetProperty(ref this.group2SnrLossAverage, value);
    }

    public bool ShowGroup1Label
    {
        get =>this.showGroup1Label;
        set => this.SetProperty(ref this.showGroup1Label, value);
    }

    public bool ShowGroup2Label
    {
        get =>this.showGroup2Label;
        set => this.SetProperty(ref this.showGroup2Label, value);
    }

    public SinGroupOptions ShowGroupOptions
    {
        get => this.showGroupOptions;
        set => this.SetProperty(ref this.showGroupOptions, value);
    }

    /// <summary>
    /// Dispose this instance tidying up the PrincipalHolder event subscriptions.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        this.configuration.PropertyChanged -= this.OnConfigurationPropertyChanged;
        this.configuration.ShowLabelsOptions.ShowLabels.PropertyChanged -= this.OnShowLabelsChanged;

        this.sessionHolder.PropertyChanged -= this.SessionHolderOnPropertyChanged;
        this.sessionHolder.Dispose();

        if (!this.designMode)
        {
            this.configuration.Dispose();
        }
    }

    private void SessionHolderOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
        this.UpdateData();
    }

    /// <summary>
    /// Updates the relevant data properties from the Session entity.
    /// </summary>
    public void UpdateData()
    {
        // A missing link anywhere in the session chain clears both averages, so the view does not
        // keep values from an earlier session state.
        var audSession = this.sessionHolder.Principal?.SpiritIIAudData?.DeviceAudSession;
        if (audSession == null)
        {
            this.Group1SnrLossAverage = null;
            this.Group2SnrLossAverage = null;

            return;
        }

        BkbSinData bkbSinData = audSession.AudData?.BkbSinData;
        if (bkbSinData == null)
        {
            this.Group1SnrLossAverage = null;
            this.Group2SnrLossAverage = null;

            return;
        }

        // A missing CalculatedData or group list yields null for that group only, through
        // GetSnrLossAverage.
        this.Group1SnrLossAverage = GetSnrLossAverage(bkbSinData.CalculatedData?.Group1, this.earSide);
        this.Group2SnrLossAverage = GetSnrLossAverage(bkbSinData.CalculatedData?.Group2, this.earSide);
    }

    public static SignalToNoiseRatio GetSnrLossAverage(List<BqDataPoint> groupDataPoints, EarSide earSide)
    {
        // Takes the first point for this ear, and null entries never match. Example: points [Left
        // 2.5, Right 4.0] asked for Right give 4.0 wrapped as a SignalToNoiseRatio. An empty or
        // null list, no Right point, or a Right point without SNRLossAvg gives null.
        var bqDataPoint = groupDataPoints?.FirstOrDefault(x => x?.EarSide == earSide);
        var snrLossAverage = bqDataPoint?.SNRLossAvg;
        if (snrLossAverage != null)
        {
            return new SignalToNoiseRatio(snrLossAverage.Value);
        }

        return null;
    }

    /// <summary>
    /// Recomputes both label flags when the show-labels option changes; group 2 still requires both
    /// groups to be chosen.
    /// </summary>
    private void OnShowLabelsChanged(object sender, PropertyChangedEventArgs e)
    {
        this.ShowGroup1Label = this.configuration.ShowLabelsOptions.ShowLabels.IsSelected;
        this.ShowGroup2Label = this.configuration.ShowLabelsOptions.ShowLabels.IsSelected &&
                          Equals(this.configuration.SinGroupOptions, SinGroupOptions.Group1Group2);
    }

    private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only a change of the show-groups setting is handled. It recomputes both label flags,
        // because the group 2 label depends on the group option, and then publishes the new
        // option.
        if (e.PropertyName == BkbSinConfiguration.ShowGroupsPropertyName)
        {
            this.ShowGroup1Label = this.configuration.ShowLabelsOptions.ShowLabels.IsSelected;
            this.ShowGroup2Label = this.configuration.ShowLabelsOptions.ShowLabels.IsSelected &&
                                   Equals(this.configuration.SinGroupOptions, SinGroupOptions.Group1Group2);
            this.ShowGroupOptions = this.configuration.SinGroupOptions;
        }
    }
}
