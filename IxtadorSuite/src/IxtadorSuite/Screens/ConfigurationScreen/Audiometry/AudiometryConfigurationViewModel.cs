/*
 * Presents the audiometry settings as a screen of choice properties, each backed by a static
 * mapper between display text and a setting value. The constructor seeds every property from the
 * current global audiometry configuration. It also creates a child view model for pure-tone
 * average frequencies, and binds three routed commands that each open an overlay adjustment
 * dialog. SaveChanges reads the mapped values back and swaps in a freshly built configuration.
 * Dispose releases the property factory and the child view model.
 */
using System;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Services;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;
using Suite = ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Audiometry
{
    public class AudiometryConfigurationViewModel : ViewModel
    {
        #region Members

        /// <summary>
        /// Each name is the string passed to the property factory as the property key; the static
        /// constructor assigns it to match the public property that exposes it.
        /// </summary>
        public static readonly String AreGraphsFullyConnectedPropertyName;
        public static readonly String DefaultViewPropertyName;
        public static readonly String BoneSymbolConnectionPropertyName;
        public static readonly String MaskedDisplayPropertyName;

        /// <summary>
        /// Pairs a localized phrase shown to the user with the stored value, for example
        /// NotFullyConnectedPhrase with false and FullyConnectedPhrase with true.
        /// </summary>
        private static readonly Mapper<string, bool> AreGraphsFullyConnectedValueChoices;
        private static readonly Mapper<string, DefaultViews> DefaultViewValueChoices;
        private static readonly Mapper<string, bool> BoneSymbolConnectionValueChoices;
        private static readonly Mapper<string, MaskedDisplayOptions> MaskedDisplayValueChoices;

        /// <summary>
        /// Holds the selected display string and exposes the corresponding setting value through
        /// MappedValue, which SaveChanges reads.
        /// </summary>
        private readonly MappedViewModelProperty<string, bool> areGraphsFullyConnectedProperty;
        private readonly MappedViewModelProperty<string, DefaultViews> defaultViewProperty;
        private readonly MappedViewModelProperty<string, bool> boneSymbolConnectionProperty;
        private readonly MappedViewModelProperty<string, MaskedDisplayOptions> maskedDisplayProperty;

        /// <summary>
        /// Owner type for the routed commands and their class command bindings, so all instances
        /// share one registration key.
        /// </summary>
        private static readonly Type ClassType;
        public static readonly RoutedUICommand AdjustHearingLossOverlayCommand;
        public static readonly RoutedUICommand AdjustSpeechBananaOverlayCommand;
        public static readonly RoutedUICommand AdjustPhonemesOverlayCommand;

        private readonly IDialogService adjustHearingLossOverlayService;
        private readonly IDialogService adjustSpeechBananaOverlayService;
        private readonly IDialogService adjustPhonemesOverlayService;

        private readonly PureToneConfigurationViewModel pureToneConfigurationViewModel;

        private ViewModelPropertyFactory<AudiometryConfigurationViewModel> propertyFactory;

        #endregion

        #region Constructors

        static AudiometryConfigurationViewModel()
        {
            AreGraphsFullyConnectedPropertyName = "AreGraphsFullyConnected";
            DefaultViewPropertyName = "DefaultView";
            BoneSymbolConnectionPropertyName = "BoneSymbolConnection";
            MaskedDisplayPropertyName = "MaskedDisplay";

            ClassType = typeof(AudiometryConfigurationViewModel);

            // One static mapper instance serves the property of every view model created from this
            // class, and each is set with CanDispose to false.
            AreGraphsFullyConnectedValueChoices = new Mapper<string, bool>
            (
                new[]
                {
                    new Tuple<string, bool>(Resources.NotFullyConnectedPhrase, false),
                    new Tuple<string, bool>(Resources.FullyConnectedPhrase, true)
                }
            ) { CanDispose = false };

            DefaultViewValueChoices = new Mapper<string, DefaultViews>(
                new[]
                {
                    new Tuple<string, DefaultViews>(Resources.DualViewPhrase, DefaultViews.Dual),
                    new Tuple<string, DefaultViews>(Resources.CombinedAudiogramPhrase, DefaultViews.Merged)
                }
            ){ CanDispose = false };

            BoneSymbolConnectionValueChoices = new Mapper<string, bool>
            (
                new[]
                {
                    new Tuple<string, bool>(Resources.NoPhrase, false),
                    new Tuple<string, bool>(Resources.YesPhrase, true)
                }
            ) { CanDispose = false };

            MaskedDisplayValueChoices = new Mapper<string, MaskedDisplayOptions>(
                new[]
                {
                    new Tuple<string, MaskedDisplayOptions>(Resources.MaskingReplacesUnmasked,MaskedDisplayOptions.Replace),
                    new Tuple<string, MaskedDisplayOptions>(Resources.MaskingDisplaysBoth,MaskedDisplayOptions.Both)
                }
            ){ CanDispose = false };
 
            // The commands are created once per type, so a view binds to these static fields
            // rather than to an instance member.
            AdjustHearingLossOverlayCommand = GuiUtil.CreateRoutedUICommand(ClassType, "AdjustHearingLoss");
            AdjustSpeechBananaOverlayCommand = GuiUtil.CreateRoutedUICommand(ClassType, "AdjustSpeechBanana");
            AdjustPhonemesOverlayCommand = GuiUtil.CreateRoutedUICommand(ClassType, "AdjustPhonemes");

        }

        public AudiometryConfigurationViewModel()
        {
            Name = Resources.AudiometryPhrase;

            // The current configuration is read once here; later changes to it are not reflected
            // in this view model until a new one is built.
            var audiometryConfiguration = Configuration.Instance.AudiometryConfiguration;

            // Properties created by this factory raise change notifications through
            // OnPropertyChangedEvent, and the factory is disposed in Dispose.
            propertyFactory = new ViewModelPropertyFactory<AudiometryConfigurationViewModel>(OnPropertyChangedEvent);

            // Arguments are the key, label, tooltip, the out field receiving the property, the
            // choice mapper and the initial value from configuration.
            propertyFactory.CreateProperty(
                AreGraphsFullyConnectedPropertyName,
                Resources.AreGraphsFullyConnectedPhrase,
                Resources.AreGraphsFullyConnectedToolTip,
                out areGraphsFullyConnectedProperty,
                AreGraphsFullyConnectedValueChoices,
                audiometryConfiguration.AreGraphsFullyConnected
            );

            propertyFactory.CreateProperty(
                DefaultViewPropertyName,
                Resources.DefaultViewPhrase,
                Resources.DefaultViewToolTip,
                out defaultViewProperty,
                DefaultViewValueChoices,
                audiometryConfiguration.DefaultView
            );

            propertyFactory.CreateProperty(
                BoneSymbolConnectionPropertyName,
                Resources.UseBoneSymbolConnection,
                Resources.UseBoneSymbolConnectionToolTip,
                out boneSymbolConnectionProperty,
                BoneSymbolConnectionValueChoices,
                audiometryConfiguration.UseBoneSymbolConnection
            );

            propertyFactory.CreateProperty(
                MaskedDisplayPropertyName,
                Resources.MaskingMsg,
                Resources.MaskingMsgToolTip,
                out maskedDisplayProperty,
                MaskedDisplayValueChoices,
                audiometryConfiguration.MaskedDisplay
            );
            
            pureToneConfigurationViewModel = new PureToneConfigurationViewModel();

            // Each binding pairs a command with an Executed handler that opens a dialog and a
            // CanExecute handler that checks the matching service exists.
            RegisterClassCommandBinding(ClassType, AdjustHearingLossOverlayCommand, AdjustHearingLossOverlayCommandExecuted, AdjustHearingLossOverlayCommandCanExecute);
            RegisterClassCommandBinding(ClassType, AdjustSpeechBananaOverlayCommand, AdjustSpeechBananaOverlayCommandExecuted, AdjustSpeechBananaOverlayCommandCanExecute);
            RegisterClassCommandBinding(ClassType, AdjustPhonemesOverlayCommand, AdjustPhonemesOverlayCommandExecuted, AdjustPhonemesOverlayCommandCanExecute);
            // The services are assigned after the bindings, and the CanExecute handlers report
            // false while a service field is still null.
            adjustHearingLossOverlayService = new HearingLossOverlayConfigurationService();
            adjustSpeechBananaOverlayService = new SpeechBananaOverlayConfigurationService();
            adjustPhonemesOverlayService = new PhonemesOverlayConfigurationService();
        }
        #endregion
        #region Properties

        /// <summary>
        /// The view binds to the display string, while the setting value stays available internally
        /// through the typed field.
        /// </summary>
        public IViewModelProperty<string> AreGraphsFullyConnected => areGraphsFullyConnectedProperty;

        public IViewModelProperty<string> DefaultView => defaultViewProperty;

        public IViewModelProperty<string> BoneSymbolConnection => boneSymbolConnectionProperty;

        public IViewModelProperty<string> MaskedDisplay => maskedDisplayProperty;

        /// <summary>
        /// Exposes the child view model so the view can bind its frequency selections; SaveChanges
        /// reads those selections directly from it.
        /// </summary>
        public PureToneConfigurationViewModel PureToneConfigurationViewModel => pureToneConfigurationViewModel;

        #endregion

        /// <summary>
        /// Turns a lambda such as x =&gt; x.DefaultView into the property's name by delegating to
        /// TypeUtil.
        /// </summary>
        private static string GetPropertyName(
            System.Linq.Expressions.Expression<Func<AudiometryConfigurationViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void AdjustHearingLossOverlayCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = adjustHearingLossOverlayService != null;
        }

        /// <summary>
        /// Runs only after CanExecute has returned true, which requires the service field to be
        /// non-null.
        /// </summary>
        private void AdjustHearingLossOverlayCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            adjustHearingLossOverlayService.ShowDialog();
        }

        private void AdjustSpeechBananaOverlayCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = adjustSpeechBananaOverlayService != null;
        }

        private void AdjustSpeechBananaOverlayCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            adjustSpeechBananaOverlayService.ShowDialog();
        }

        private void AdjustPhonemesOverlayCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = adjustPhonemesOverlayService != null;
        }

        private void AdjustPhonemesOverlayCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            adjustPhonemesOverlayService.ShowDialog();
        }

        /// <summary>
        /// Builds a new configuration object instead of mutating the current one: the copy
        /// constructor carries over every setting not listed, and the initializer overrides the six
        /// edited ones.
        /// </summary>
        public void SaveChanges()
        {
            Configuration config = Configuration.Instance;
            var oldConfig = config.AudiometryConfiguration;

            config.AudiometryConfiguration = new IxtadorSuiteCore.Configuration.Suite.AudiometryConfiguration(config.AudiometryConfiguration)
            {
                AirConductionPureToneAverageFrequencies = pureToneConfigurationViewModel.AirConductionPureToneAverageFrequencies.Value.SelectedItems,
                BoneConductionPureToneAverageFrequencies = pureToneConfigurationViewModel.BoneConductionPureToneAverageFrequencies.Value.SelectedItems,
                AreGraphsFullyConnected = areGraphsFullyConnectedProperty.MappedValue,
                DefaultView = defaultViewProperty.MappedValue,
                UseBoneSymbolConnection = boneSymbolConnectionProperty.MappedValue,
                MaskedDisplay = maskedDisplayProperty.MappedValue,
            };

            // The old configuration is disposed only after the new one has been copied from it and
            // installed, so the copy never reads disposed state.
            oldConfig?.Dispose();
        }

        /// <summary>
        /// Releases the base view model first, then the property factory and the child view model
        /// this instance created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            pureToneConfigurationViewModel.Dispose();
        }
    }
}
