using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Graphing.Audiometry;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;
using EvnoVik;
using TransducerTypes = ValbeLia.GaldaLin.Domain.Model.TransducerTypes;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model;

namespace ValbeLia.SyriTra.Views
{
    /// <summary>
    /// Audiogram component
    /// </summary>
    public class AudiogramComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Audiogram configuration holder
        /// </summary>
        private readonly PrincipalHolder<AudiogramConfiguration> configurationHolder;

        /// <summary>
        /// Transducer in use
        /// </summary>
        private string transducer;

        /// <summary>
        /// In graph design mode
        /// </summary>
        private readonly bool designMode;

        /// <summary>
        /// Audiogram view model
        /// </summary>
        private StandardAudiogramViewModel audiogramBaseViewModel;

        /// <summary>
        /// Data provider
        /// </summary>
        private readonly IDataProvider suiteDataProvider;

        /// <summary>
        /// Local holder for overlay audiogram options.
        /// </summary>
        private readonly PrincipalHolder<AudiogramOverlayOptions> overlayOptionsHolder;

        /// <summary>
        /// Holder cache
        /// </summary>
        private readonly List<PrincipalHolder<Option>> optionHolders;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configuration">Audiogram configuration</param>
        /// <param name="dataProvider">Data provider</param>
        public AudiogramComponentViewModel(AudiogramConfiguration configuration, IDataProvider dataProvider)
        {
            // The design-time flag is read once here and later decides whether Dispose also
            // disposes the shared configuration.
            suiteDataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));
            designMode = suiteDataProvider.IsDesignTime;

            configurationHolder = new PrincipalHolder<AudiogramConfiguration>(ArgumentUtil.VerifyMandatoryArgument(configuration, nameof(configuration)));

            // A change of audiogram format replaces the whole audiogram view model instead of
            // refreshing it in place.
            configurationHolder.Add(p => p.AudiogramFormat, AudiogramFormatChangedEventHandler);

            // Overlay selection changes refresh the existing audiogram rather than rebuilding it,
            // so they are tracked by a separate holder.
            overlayOptionsHolder = new PrincipalHolder<AudiogramOverlayOptions>(configuration.AudiogramOverlayOptions);
            overlayOptionsHolder.Add(p => p.SelectedItems, OnSelectedItemsChanged);

            // The audiogram must exist before any handler registered above can fire, since the
            // overlay handler calls UpdateData on it.
            AudiogramBaseViewModel = CreateAudiogramViewModel();

            // Clears the changed state left by construction so a freshly built component is not
            // reported as edited.
            AudiogramBaseViewModel.ResetIsChanged();

            // The transducer name is worked out once from the session; it is not recomputed when
            // the format changes later.
            Transducer = FindTransducer(dataProvider.Session, configuration);

            // Holder for Audiogram Options AudReference IsSelected property:
            PrincipalHolder<Option> audReferenceIsSelectedOptionHolder = new PrincipalHolder<Option>(configurationHolder.Principal.AudiogramOptions.AudReference);
            // DisplayReference has no backing field, so bindings only see a new value when this
            // handler raises the event by name.
            audReferenceIsSelectedOptionHolder.Add(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent("DisplayReference");
            });

            // Holder for Audiogram Options Transducer IsSelected property:
            PrincipalHolder<Option> transducerIsSelectedOptionHolder = new PrincipalHolder<Option>(configurationHolder.Principal.AudiogramOptions.Transducer);
            // ShowTransducer has no backing field either, so its change notice comes from this
            // option holder.
            transducerIsSelectedOptionHolder.Add(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent("ShowTransducer");
            });

            // Both option holders are kept in this list so Dispose can release their
            // subscriptions.
            optionHolders = new List<PrincipalHolder<Option>> { audReferenceIsSelectedOptionHolder, transducerIsSelectedOptionHolder };
        }

        /// <summary>
        /// Audiogram view model data binding.
        /// </summary>
        public StandardAudiogramViewModel AudiogramBaseViewModel
        {
            get { return audiogramBaseViewModel; }
            set { SetProperty(ref audiogramBaseViewModel, value, nameof(AudiogramBaseViewModel)); }
        }

        /// <summary>
        /// Whether or not to display the audiogram reference.
        /// </summary>
        public bool DisplayReference
        {
            get { return configurationHolder.Principal.AudiogramOptions.AudReference.IsSelected; }
        }

        /// <summary>
        /// Whether or not to show the transducer.
        /// </summary>
        public bool ShowTransducer
        {
            get { return configurationHolder.Principal.AudiogramOptions.Transducer.IsSelected; }
        }

        /// <summary>
        /// Gets or sets the transducer
        /// </summary>
        public string Transducer
        {
            get { return transducer; }
            set
            {
                SetProperty(ref transducer, value, nameof(Transducer));
            }
        }

        /// <summary>
        /// Creates the audiogram view model.
        /// </summary>
        /// <returns>Audiogram view model with updated data.</returns>
        private StandardAudiogramViewModel CreateAudiogramViewModel()
        {
            return new StandardAudiogramViewModel(configurationHolder.Principal, suiteDataProvider, true);
        }

        /// <summary>
        /// Event handler called when the audiogram format changes
        /// </summary>
        /// <param name="sender">Event object</param>
        /// <param name="propertyChangedEventArgs">Property changed event args</param>
        private void AudiogramFormatChangedEventHandler(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            AudiogramBaseViewModel = CreateAudiogramViewModel();
        }

        /// <summary>
        /// Event handler for when the selected items in the overlay options change.
        /// </summary>
        /// <param name="sender">Event object</param>
        /// <param name="e">Event args</param>
        private void OnSelectedItemsChanged(object sender, PropertyChangedEventArgs e)
        {
            // ShowOverlays follows the selection: an empty selection turns overlays off, any item
            // turns them on.
            var config = configurationHolder.Principal;
            config.ShowOverlays = config.AudiogramOverlayOptions.SelectedItems.Any();
            AudiogramBaseViewModel.UpdateData();
        }

        /// <summary>
        /// Gets the transducer on which the audiogram was performed
        /// </summary>
        /// <param name="session">Session</param>
        /// <param name="configuration">Audiogram configuration</param>
        /// <returns>String representation of the transducer</returns>
        private static string FindTransducer(ISession session, IAudiogramConfiguration configuration)
        {
            // Any missing link in the session chain gives null here and leads to the default
            // transducer name.
            AudSession audSession = session?.SpiritIIAudData?.DeviceAudSession;
            PureToneData toneData = audSession?.AudData?.PureToneData;
            List<TransducerListTypeTransducer> transducerList = audSession?.DeviceInfo?.Transducers?.Transducer;

            if (transducerList == null || toneData == null)
            {
                return TransducerTypes.DefaultValue.LinguaFranca;
            }

            // Only tone points for the ear side of the current layout are considered.
            List<AudTonePointRecord> records = AudiogramChartSeriesBuilder.GetAudTonePointRecords(toneData, configuration.AudiogramLayout.ToShelbyEarSide());
            if (!records.Any())
            {
                return TransducerTypes.DefaultValue.LinguaFranca;
            }

            // A point counts as high frequency only when strictly above 8000; a point at 8000
            // falls in the standard range.
            bool hasHighFreq = records.Any(d => d.StimulusFrequency > FrequencyUtil.F8000);
            bool showHighFreq = configuration.AudiogramFormat.EqualsOneOf(AudiogramFormat.FullFrequency, AudiogramFormat.HighFrequency);

            string transducerGuid;
            // With high-frequency points shown, the last of them decides the transducer; otherwise
            // the first standard-range point decides it.
            if (hasHighFreq && showHighFreq)
            {
                AudTonePointRecord lastTonePoint = records.Last(d => d.StimulusFrequency > FrequencyUtil.F8000);
                transducerGuid = lastTonePoint.TransducerGuid;
            }
            else
            {
                // If every point is above 8000 and the format hides them, no point matches, the
                // GUID stays null and the default name is returned.
                AudTonePointRecord firstTonePoint = records.FirstOrDefault(d => d.StimulusFrequency <= FrequencyUtil.F8000);
                transducerGuid = firstTonePoint?.TransducerGuid;
            }

            // A GUID not found among the device transducers also falls back to the default name.
            return transducerList.FirstOrDefault(x => x.GUID.Equals(transducerGuid))?.Name ?? TransducerTypes.DefaultValue.LinguaFranca;
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // Subscriptions are released before the audiogram and the configuration are disposed,
            // so no handler runs on disposed objects.
            base.Dispose();

            configurationHolder.Dispose();

            optionHolders.ForEach(o => o.Dispose());
            optionHolders.Clear();

            overlayOptionsHolder.Dispose();

            AudiogramBaseViewModel.Dispose();

            // At design time the configuration is left undisposed; only a live session's
            // configuration is reset here.
            if (!designMode)
            {
                // Reset property in suite session configuration that shouldn't with next graphics view focus shift.
                configurationHolder.Principal.Dispose();
            }
        }
    }
}
