using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry
{
    /// <summary>
    /// Properties that are used on the Counsel Configuration view
    /// </summary>
    public class CounselConfigurationViewModel : ViewModel
    {
        /// <summary>
        /// The property names are filled in the static constructor from lambda expressions, so
        /// renaming a property keeps its name in step. ShowLettersOverlayPropertyName holds the
        /// name of ShowPhonemesOverlay.
        /// </summary>
        public static readonly string CompletionStatusPropertyName;
        public static readonly string ShowSpeechBananaOverlayPropertyName;
        public static readonly string ShowHearingLossOverlayPropertyName;
        public static readonly string ShowLettersOverlayPropertyName;
        public static readonly string ShowImagesOverlayPropertyName;
        public static readonly string AdjustPhrase;
        public static readonly string OkPhrase;
        public static readonly string CancelPhrase;
        public static readonly string SelectOverlayPhrase;
        public static readonly string OverlayOptionsPhrase;

        public static readonly RoutedUICommand CancelCommand;
        public static readonly RoutedUICommand OkCommand;

        private static readonly Type ClassType;

        private readonly IAudiometryConfiguration configuration;

        private readonly ViewModelProperty<bool> showSpeechBananaOverlayProperty;
        private readonly ViewModelProperty<bool> showHearingLossOverlayProperty;
        private readonly ViewModelProperty<bool> showPhonemesOverlayProperty;
        private readonly ViewModelProperty<bool> showImagesOverlayProperty;
        private readonly Property<bool?> completionStatusProperty;

        /// <summary>
        /// Factory to create IViewModelProperty instances.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
            Justification = "This class requires many objects therefore many references.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance",
            Justification = "This class requires many inheritances it is a very advanced class.")]
        private ViewModelPropertyFactory<CounselConfigurationViewModel> propertyFactory;

        static CounselConfigurationViewModel()
        {
            // Each name is read from the expression rather than typed as a string, so a property
            // rename that misses this line fails to compile instead of silently breaking bindings.
            CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
            ShowSpeechBananaOverlayPropertyName = GetPropertyName(x => x.ShowSpeechBananaOverlay);
            ShowHearingLossOverlayPropertyName = GetPropertyName(x => x.ShowHearingLossOverlay);
            ShowLettersOverlayPropertyName = GetPropertyName(x => x.ShowPhonemesOverlay);
            ShowImagesOverlayPropertyName = GetPropertyName(x => x.ShowImagesOverlay);
            AdjustPhrase = Resources.AdjustPhrase;
            OkPhrase = Resources.Ok;
            CancelPhrase = Resources.CancelPhrase;
            SelectOverlayPhrase = Resources.SelectOverlayPhrase;
            OverlayOptionsPhrase = Resources.OverlayOptionsPhrase;

            // ClassType must be assigned before the two commands below are created, because it is
            // passed to CreateRoutedUICommand. Moving it lower would pass null.
            ClassType = typeof(CounselConfigurationViewModel);
            CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
            OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CounselConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="configuration">Configuration object that holds counsele configuration values.</param>
        /// <exception cref="ArgumentNullException">Argument cannot be null exception.</exception>
        public CounselConfigurationViewModel(IAudiometryConfiguration configuration)
        {
            // The configuration is kept so that OkExecuted can write the chosen overlay settings
            // back to it.
            this.configuration = ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration");

            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted);

            // The factory must exist before any property is created. Every property made through
            // it reports changes through OnPropertyChangedEvent, and this instance owns the
            // factory and disposes it.
            propertyFactory = new ViewModelPropertyFactory<CounselConfigurationViewModel>(OnPropertyChangedEvent);

            // No initial value is given here. Ok sets the status to true and Cancel sets it to
            // false.
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);

            // Each overlay property starts from the current configuration value. Edits stay in
            // these properties until Ok copies them back, so Cancel leaves the configuration as it
            // was.
            propertyFactory.CreateProperty(ShowSpeechBananaOverlayPropertyName, Resources.SpeechBananaPhrase,
                Resources.SpeechBananaToolTipPhrase, out showSpeechBananaOverlayProperty, configuration.ShowSpeechBananaOverlay);
            propertyFactory.CreateProperty(ShowHearingLossOverlayPropertyName, Resources.HearingLossPhrase,
                Resources.HearingLossToolTipPhrase, out showHearingLossOverlayProperty, configuration.ShowHearingLossOverlay);
            propertyFactory.CreateProperty(ShowLettersOverlayPropertyName, Resources.PhonemesPhrase,
                Resources.PhonemesToolTipPhrase, out showPhonemesOverlayProperty, configuration.ShowPhonemesOverlay);
            propertyFactory.CreateProperty(ShowImagesOverlayPropertyName, Resources.ImagesPhrase,
                Resources.ImagesToolTipPhrase, out showImagesOverlayProperty, configuration.ShowImagesOverlay);
        }

        /// <summary>
        /// Returns the overall value true or false for success
        /// This is true for success or false for cancel
        /// </summary>
        public bool? CompletionStatus
        {
            get { return completionStatusProperty.Value; }
        }

        /// <summary>
        /// Gets a property for configuration of if Speech Banana will be visible.
        /// </summary>
        /// <value><see cref="IViewModelProperty{T}"/> for use in the view.</value>
        public IViewModelProperty<bool> ShowSpeechBananaOverlay
        {
            get
            {
                return showSpeechBananaOverlayProperty;
            }
        }

        /// <summary>
        /// Gets a property for whether the hearing loss overlay will be visible.
        /// </summary>
        public IViewModelProperty<bool> ShowHearingLossOverlay
        {
            get
            {
                return showHearingLossOverlayProperty;
            }
        }

        /// <summary>
        /// Gets a property for configuration of if images overlay will be visible.
        /// </summary>
        /// <value><see cref="IViewModelProperty{T}"/> for use in the view.</value>
        public IViewModelProperty<bool> ShowImagesOverlay
        {
            get
            {
                return showImagesOverlayProperty;
            }
        }

        /// <summary>
        /// Gets a property for configuration of if phonemes will be visible.
        /// </summary>
        /// <value><see cref="IViewModelProperty{T}"/> for use in the view.</value>
        public IViewModelProperty<bool> ShowPhonemesOverlay
        {
            get
            {
                return showPhonemesOverlayProperty;
            }
        }

        
        /// <summary>
        /// Utility method to get Property Name from expression.
        /// </summary>
        /// <param name="propertyExpression">Property Expression.</param>
        /// <returns>Property Name for the given expression.</returns>
        private static string GetPropertyName(Expression<Func<CounselConfigurationViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Executes logic for when this view is cancled.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Routed event arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "Any object + null can be compared.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1",
            Justification = "Any object + null can be compared.")]
        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel only records the outcome. The overlay edits are never copied to the
            // configuration.
            completionStatusProperty.Value = false;
        }

        /// <summary>
        /// Executes logic for when this view is completed.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Routed event arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "Any object + null can be compared.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1",
            Justification = "Any object + null can be compared.")]
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // This is the only place the configuration is changed. All four overlay flags are
            // copied together.
            configuration.ShowSpeechBananaOverlay = showSpeechBananaOverlayProperty.Value;
            configuration.ShowHearingLossOverlay = showHearingLossOverlayProperty.Value;
            configuration.ShowPhonemesOverlay = showPhonemesOverlayProperty.Value;
            configuration.ShowImagesOverlay = showImagesOverlayProperty.Value;

            // The status is set last, so anything that reacts to the status change sees the
            // configuration already updated.
            completionStatusProperty.Value = true;
        }

        /// <summary>
        /// Method to be used for deterministic finalization.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // The factory was created in the constructor and is owned by this instance, so it is
            // released here.
            propertyFactory.Dispose();
        }
    }
}
