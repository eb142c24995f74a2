/*
 * Keeps three audiogram charts in step with the main office: one chart shows both ears, and one
 * chart each shows the primary and the secondary ear. The main office's settings tracked here are
 * counsel mode, ear order, primary ear and audiometer. The constructor builds one set of default
 * chart settings from the audiometry configuration. It gives each chart its own configuration
 * created from those defaults, differing only in the ear layout. After that, changes arrive only
 * through the main office's PropertyChanged event. The handler responds by passing counsel mode
 * down, clearing the masking table, or swapping which ear each per-ear chart shows. Dispose
 * detaches that handler before disposing the charts.
 */
using System.ComponentModel;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.PureToneViews
{
    public class AudiogramViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Mirrors the main office's ear-order flag for binding; only the constructor and the
        /// property-changed handler write it.
        /// </summary>
        private bool isPrimaryEarFirst;

        private Ear primaryEar;

        private Ear secondaryEar;

        private readonly IMainOffice mainOffice;

        #endregion Fields

        #region Ctor

        public AudiogramViewModel(IConfiguration configuration, IMainOffice mainOffice, IDataProvider dataProvider, AudiogramFormat audiogramFormat)
        {
            var audiometryConfiguration = configuration.AudiometryConfiguration;

            // These are the shared defaults for all three charts. Overlays are shown only if
            // counsel mode is on at creation, and the layout Both is what the combined chart
            // keeps.
            var defaultAudiogramConfiguration = new AudiogramConfiguration
            {
                ShowOverlays = mainOffice.IsCounselMode,
                AudiogramLayout = Ear.Both,
                AudiogramFormat = audiogramFormat
            };

            // Each overlay type is preselected from the audiometry configuration, so these four
            // choices apply to every chart created below.
            defaultAudiogramConfiguration.AudiogramOverlayOptions.SeverityLevels.IsSelected = audiometryConfiguration.ShowHearingLossOverlay;
            defaultAudiogramConfiguration.AudiogramOverlayOptions.SpeechBanana.IsSelected = audiometryConfiguration.ShowSpeechBananaOverlay;
            defaultAudiogramConfiguration.AudiogramOverlayOptions.Letters.IsSelected = audiometryConfiguration.ShowPhonemesOverlay;
            defaultAudiogramConfiguration.AudiogramOverlayOptions.CommonSounds.IsSelected = audiometryConfiguration.ShowImagesOverlay;

            this.mainOffice = mainOffice;
            this.IsPrimaryEarFirst = mainOffice.IsPrimaryEarFirst;
            this.PrimaryEar = mainOffice.PrimaryEar;
            // In this class the secondary ear is always derived from the main office's primary ear
            // and never read on its own, so the two stay opposite.
            this.SecondaryEar = EarUtil.GetOtherEar(mainOffice.PrimaryEar);
            CombinedViewModel = new StandardAudiogramViewModel(new AudiogramConfiguration(defaultAudiogramConfiguration), dataProvider, false);
            // The per-ear charts override only the layout: the primary ear here, and its opposite
            // on the next line.
            PrimaryEarViewModel = new StandardAudiogramViewModel(new AudiogramConfiguration(defaultAudiogramConfiguration) {AudiogramLayout = mainOffice.PrimaryEar}, dataProvider, false);
            SecondaryEarViewModel = new StandardAudiogramViewModel(new AudiogramConfiguration(defaultAudiogramConfiguration) {AudiogramLayout = EarUtil.GetOtherEar(mainOffice.PrimaryEar)}, dataProvider, false);

            // Counsel mode is pushed once here because the handler subscribed on the next line
            // only reacts to later changes.
            AssignIsCounselMode();
            mainOffice.PropertyChanged += this.OnMainOfficePropertyChanged;
        }

        #endregion Ctor

        #region Properties

        public StandardAudiogramViewModel CombinedViewModel { get; }

        public StandardAudiogramViewModel PrimaryEarViewModel { get; }

        public StandardAudiogramViewModel SecondaryEarViewModel { get; }

        public bool IsPrimaryEarFirst
        {
            get { return this.isPrimaryEarFirst; }
            set { SetProperty(ref this.isPrimaryEarFirst, value); }
        }

        public Ear PrimaryEar
        {
            get { return this.primaryEar; }
            private set { SetProperty(ref this.primaryEar, value); }
        }

        public Ear SecondaryEar
        {
            get { return this.secondaryEar; }
            private set { SetProperty(ref this.secondaryEar, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Asks each of the three charts to rebuild its overlays. It runs after an ear swap, and
        /// the tone view model calls it too.
        /// </summary>
        public void UpdateOverlays()
        {
            CombinedViewModel.UpdateOverlays();
            PrimaryEarViewModel.UpdateOverlays();
            SecondaryEarViewModel.UpdateOverlays();
        }

        private void AssignIsCounselMode()
        {
            var isCounselMode = mainOffice.IsCounselMode;
            PrimaryEarViewModel.IsCounselMode = isCounselMode;
            SecondaryEarViewModel.IsCounselMode = isCounselMode;
            CombinedViewModel.IsCounselMode = isCounselMode;
        }

        /// <summary>
        /// Each branch compares the property name with a MainOffice constant and reads the current
        /// value back from the main office, not from the event arguments.
        /// </summary>
        private void OnMainOfficePropertyChanged(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (MainOffice.IsCounselModePropertyName == propertyChangedEventArgs.PropertyName)
            {
                AssignIsCounselMode();
            }
            else if (propertyChangedEventArgs.PropertyName == MainOffice.AudiometerPropertyName)
            {
                // A null audiometer skips this branch, so disconnecting leaves the masking table
                // selections as they were; nothing in this class selects them again.
                if (mainOffice.Audiometer != null && Equals(mainOffice.Audiometer.AudiometerType, ValbeLia.GaldaLin.Domain.Model.AudiometerType.Norrinix))
                {
                    //Note - MaskingTable is always turned off when the Norrinix is connected
                    CombinedViewModel.AudiogramConfiguration.AudiogramOptions.MaskingTable.IsSelected = false;
                    PrimaryEarViewModel.AudiogramConfiguration.AudiogramOptions.MaskingTable.IsSelected = false;
                    SecondaryEarViewModel.AudiogramConfiguration.AudiogramOptions.MaskingTable.IsSelected = false;
                }
            }
            else if (Equals(MainOffice.IsPrimaryEarFirstPropertyName, propertyChangedEventArgs.PropertyName))
            {
                // The flag is copied only when it differs. The ear swap inside still requires the
                // primary ear itself to have changed, the same check the primary-ear branch makes.
                if (this.IsPrimaryEarFirst != mainOffice.IsPrimaryEarFirst)
                {
                    this.IsPrimaryEarFirst = mainOffice.IsPrimaryEarFirst;
                    if (!Equals(this.PrimaryEar, mainOffice.PrimaryEar))
                    {
                        this.PrimaryEar = mainOffice.PrimaryEar;
                        this.SecondaryEar = EarUtil.GetOtherEar(mainOffice.PrimaryEar);
                        SwitchPrimarySecondaryViewModelEars();
                        UpdateOverlays();
                    }
                }
            }
            else if (Equals(MainOffice.PrimaryEarPropertyName, propertyChangedEventArgs.PropertyName))
            {
                // The guard matters because the swap below exchanges the children's ears. Running
                // it for an unchanged primary ear would leave each per-ear chart showing the wrong
                // ear.
                if (!Equals(this.PrimaryEar, mainOffice.PrimaryEar))
                {
                    this.PrimaryEar = mainOffice.PrimaryEar;
                    this.SecondaryEar = EarUtil.GetOtherEar(mainOffice.PrimaryEar);
                    SwitchPrimarySecondaryViewModelEars();
                    UpdateOverlays();
                }
            }
        }

        /// <summary>
        /// Exchanges the Ear values of the two per-ear charts instead of rebuilding them. If the
        /// primary chart shows ear A and the secondary shows ear B, afterwards they show B and A.
        /// </summary>
        private void SwitchPrimarySecondaryViewModelEars()
        {
            var ear = PrimaryEarViewModel.Ear;
            PrimaryEarViewModel.Ear = SecondaryEarViewModel.Ear;
            SecondaryEarViewModel.Ear = ear;
        }

        #endregion Methods

        #region Overrides of ViewModel

        public override void Dispose()
        {
            // The handler is detached first so that a main office notification cannot reach charts
            // that are being disposed.
            this.mainOffice.PropertyChanged -= OnMainOfficePropertyChanged;
            this.CombinedViewModel?.Dispose();
            PrimaryEarViewModel?.Dispose();
            SecondaryEarViewModel?.Dispose();

            base.Dispose();
        }

        #endregion Overrides of ViewModel
    }
}
