/*
 * Shows QuickSIN SNR-loss averages for one ear, together with flags that control which group
 * labels are visible. The constructor takes the ear from the configuration layout and sets the
 * label and group flags. It then subscribes to two configuration change events and reads the
 * session's device audiometry data once, through GetQuickSinEarData, into QuickSinEar1 and
 * QuickSinEar2. Later configuration events refresh only the three flags and never the ear data.
 * Dispose detaches both handlers so that the configuration objects stop holding references to this
 * view model.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews
{
    using System.ComponentModel;
    using System.Linq;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using EvnoVik;
    using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;
    using QuickSinGroup = EvnoVik.QuickSinGroup;

    public class QuickSinEarViewModel : ViewModel
    {
        private readonly Session session;
        private readonly EarSide earSide;
        private readonly QuickSinConfiguration configuration;

        private bool showGroup1Label;
        private bool showGroup2Label;
        private SinGroupOptions showGroupOptions;

        public QuickSinEarViewModel(QuickSinConfiguration configuration, IDataProvider dataProvider)
        {
            this.configuration = configuration;
            session = dataProvider.Session;
            // The ear is fixed at construction, and both QuickSinEar values are filtered by it;
            // the event handlers never recompute it.
            earSide = configuration.Layout.ToEar().ToShelbyEarSide();

            ShowGroupOptions = configuration.SinGroupOptions;
            ShowGroup1Label = configuration.ShowLabelsOptions.ShowLabels.IsSelected;
            // Group 2's label needs both the labels toggle and the Group1Group2 option. For
            // example, with labels on and any other option, only Group 1's label is shown.
            ShowGroup2Label = configuration.ShowLabelsOptions.ShowLabels.IsSelected &&
                              configuration.SinGroupOptions.Equals(SinGroupOptions.Group1Group2);
            // These handlers are attached before UpdateData runs, and Dispose removes both of
            // them.
            configuration.PropertyChanged += OnConfigurationPropertyChanged;
            configuration.ShowLabelsOptions.ShowLabels.PropertyChanged += OnShowLabelsChanged;

            UpdateData();
        }

        public QuickSinEar QuickSinEar1 { get; private set; }

        public QuickSinEar QuickSinEar2 { get; private set; }

        public bool ShowGroup1Label
        {
            get => showGroup1Label;
            set => SetProperty(ref showGroup1Label, value);
        }

        public bool ShowGroup2Label
        {
            get => showGroup2Label;
            set => SetProperty(ref showGroup2Label, value);
        }

        public SinGroupOptions ShowGroupOptions
        {
            get => showGroupOptions;
            set => SetProperty(ref showGroupOptions, value);
        }

        public override void Dispose()
        {
            base.Dispose();
            configuration.PropertyChanged -= OnConfigurationPropertyChanged;
            configuration.ShowLabelsOptions.ShowLabels.PropertyChanged -= OnShowLabelsChanged;
        }

        /// <summary>
        /// Both groups come from the same QuickSinData. A missing device session or QuickSinData
        /// sets both ears to null. A missing CalculatedData or group passes null into
        /// GetQuickSinEarData, which also returns null.
        /// </summary>
        private void UpdateData()
        {
            var deviceAudSession = session?.SpiritIIAudData?.DeviceAudSession;
            if (deviceAudSession == null)
            {
                QuickSinEar1 = null;
                QuickSinEar2 = null;
                return;
            }

            var quickSinData = deviceAudSession.AudData?.QuickSinData;
            if (quickSinData == null)
            {
                QuickSinEar1 = null;
                QuickSinEar2 = null;
                return;
            }
            QuickSinEar1 = GetQuickSinEarData(quickSinData.CalculatedData?.Group1, earSide);
            QuickSinEar2 = GetQuickSinEarData(quickSinData.CalculatedData?.Group2, earSide);
        }

        /// <summary>
        /// This method is static and depends only on its arguments. A null group gives null;
        /// otherwise a QuickSinEar is always returned, even if all three averages are null.
        /// </summary>
        public static QuickSinEar GetQuickSinEarData(QuickSinGroup quickSinGroup, EarSide earSide)
        {
            if (quickSinGroup == null)
            {
                return null;
            }

            // Each list contributes its first entry for the requested ear. A null list, a null
            // entry, no match or a null average leaves that value null. Example: Basic holding
            // Left 4.0 and Right 1.5, with earSide Right, gives 1.5.
            var basicSNRLossAvg = quickSinGroup.Basic?.FirstOrDefault(x => x?.EarSide == earSide)?.SNRLossAvg;
            var hfeSNRLossAvgs = quickSinGroup.Hfe?.FirstOrDefault(x => x?.EarSide == earSide)?.SNRLossAvg;
            var hfeLpSNRLossAvg = quickSinGroup.HfeLp?.FirstOrDefault(x => x?.EarSide == earSide)?.SNRLossAvg;

            // Only averages that exist are wrapped in SignalToNoiseRatio; the others stay null
            // rather than becoming zero.
            return new QuickSinEar
            {
                BasicSNRLossAvg = !basicSNRLossAvg.HasValue
                    ? null
                    : new SignalToNoiseRatio(basicSNRLossAvg.Value),
                HfeSNRLossAvg = !hfeSNRLossAvgs.HasValue
                    ? null
                    : new SignalToNoiseRatio(hfeSNRLossAvgs.Value),
                HfeLpSNRLossAvg = !hfeLpSNRLossAvg.HasValue
                    ? null
                    : new SignalToNoiseRatio(hfeLpSNRLossAvg.Value)
            };
        }

        /// <summary>
        /// Runs on a change to any property of the ShowLabels option, not only IsSelected, and
        /// recomputes both label flags the same way the constructor does.
        /// </summary>
        private void OnShowLabelsChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowGroup1Label = configuration.ShowLabelsOptions.ShowLabels.IsSelected;
            ShowGroup2Label = configuration.ShowLabelsOptions.ShowLabels.IsSelected &&
                              configuration.SinGroupOptions.Equals(SinGroupOptions.Group1Group2);
        }

        /// <summary>
        /// Only the groups property is handled. It refreshes both label flags as well as
        /// ShowGroupOptions, because Group 2's label depends on the selected group option.
        /// </summary>
        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != QuickSinConfiguration.ShowGroupsPropertyName)
            {
                return;
            }

            ShowGroup1Label = configuration.ShowLabelsOptions.ShowLabels.IsSelected;
            ShowGroup2Label = configuration.ShowLabelsOptions.ShowLabels.IsSelected &&
                              configuration.SinGroupOptions.Equals(SinGroupOptions.Group1Group2);
            ShowGroupOptions = configuration.SinGroupOptions;
        }
    }
}
