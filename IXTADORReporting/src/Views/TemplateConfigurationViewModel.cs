/*
 * Edits a template configuration through dialog-style commands. The constructor seeds two "use
 * defaults" toggles from the configuration and builds child view models for header text, body text
 * and margins. Changing either toggle pushes UseDefault onto six settings of the matching child
 * and turns its editing off or on. Ok writes the toggles back to the configuration, has each child
 * save, then sets CompletionStatus to true; Cancel only sets it to false. Dispose releases the
 * factories and children and detaches the toggle handlers.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.BrisaLor.Properties;

namespace ValbeLia.BrisaLor.Views
{
    public class TemplateConfigurationViewModel : ViewModel
    {
        /// <summary>
        /// Built by the plain PropertyFactory rather than the view model factory, so it has no
        /// label or tooltip; only the Ok and Cancel handlers assign it, and callers read it through
        /// CompletionStatus.
        /// </summary>
        private readonly Property<bool?> completionStatusProperty;
        private readonly ViewModelPropertyFactory<TemplateConfigurationViewModel> viewModelPropertyFactory;
        private readonly ViewModelProperty<bool> useHeaderTextDefaultsProperty;
        private readonly ViewModelProperty<bool> useTextDefaultsProperty;
        private readonly TextSettingsViewModel headerTextSettingsViewModel;
        private readonly TextSettingsViewModel textSettingsViewModel;
        private readonly MarginSettingsViewModel marginSettingsViewModel;
        private readonly ViewModelProperty<double> marginLeftProperty;
        private readonly ITemplateConfiguration configuration;

        private const string MarginLeftPropertyName = "MarginLeft";

        /// <summary>
        /// These names are the keys handed to the factories in the constructor, so each created
        /// property is tied to the public member in the matching expression.
        /// </summary>
        public static readonly string CompletionStatusPropertyName = TypeUtil.GetPropertyName<TemplateConfigurationViewModel>(x => x.CompletionStatus);
        public static readonly string UseHeaderTextDefaultsPropertyName = TypeUtil.GetPropertyName<TemplateConfigurationViewModel>(x => x.UseHeaderTextDefaults);
        public static readonly string UseTextDefaultsPropertyName = TypeUtil.GetPropertyName<TemplateConfigurationViewModel>(x => x.UseTextDefaults);

        private PropertyFactory<TemplateConfigurationViewModel> configModelPropertyFactory;

        private static readonly Type ClassType = typeof(TemplateConfigurationViewModel);
        /// <summary>
        /// Static, so every instance shares the same two commands; each constructor binds this
        /// class's handlers to them.
        /// </summary>
        public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
        public static readonly RoutedUICommand OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");

        public TemplateConfigurationViewModel(ITemplateConfiguration configuration)
        {
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted, CanCancelExecute);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted, CanOkExecute);

            this.configuration = configuration;

            // Both factories get this view model's OnPropertyChangedEvent, so the properties they
            // create report through this view model.
            configModelPropertyFactory = new PropertyFactory<TemplateConfigurationViewModel>(OnPropertyChangedEvent);
            configModelPropertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);

            viewModelPropertyFactory = new ViewModelPropertyFactory<TemplateConfigurationViewModel>(OnPropertyChangedEvent);
            // The toggles start from the values stored in the configuration; their label and
            // tooltip text come from resources.
            viewModelPropertyFactory.CreateProperty(UseHeaderTextDefaultsPropertyName, Resources.UseSuiteHeaderDefaultsPhrase, Resources.UseSuiteHeaderDefaultsToolTip, out useHeaderTextDefaultsProperty, configuration.UseHeaderTextDefaults);
            viewModelPropertyFactory.CreateProperty(UseTextDefaultsPropertyName, Resources.UseSuiteTextDefaultsPhrase, Resources.UseSuiteTextDefaultsToolTip, out useTextDefaultsProperty, configuration.UseTextDefaults);
            viewModelPropertyFactory.CreateProperty(MarginLeftPropertyName, Resources.LeftMarginPhrase, Resources.LeftMarginToolTip, out marginLeftProperty, 1);

            // Each text child gets both the current settings and the configuration's defaults, and
            // starts with editing enabled only when the matching flag is false, the same state the
            // toggle handlers produce later.
            headerTextSettingsViewModel = new TextSettingsViewModel(configuration.HeaderTextSettings, configuration.TemplateConfigurationDefaults.HeaderTextSettings) { SettingsEnabled = configuration.UseHeaderTextDefaults == false };
            textSettingsViewModel = new TextSettingsViewModel(configuration.TextSettings, configuration.TemplateConfigurationDefaults.TextSettings) { SettingsEnabled = configuration.UseTextDefaults == false };
            marginSettingsViewModel = new MarginSettingsViewModel(configuration.MarginSettings);

            // Subscribed last because the handlers touch the child view models, which must exist
            // by then.
            useHeaderTextDefaultsProperty.PropertyChanged += UpdateHeaderDefaults;
            useTextDefaultsProperty.PropertyChanged += UpdateTextDefaults;
        }

        public IViewModelProperty<bool> UseHeaderTextDefaults => useHeaderTextDefaultsProperty;
        public IViewModelProperty<bool> UseTextDefaults => useTextDefaultsProperty;

        public TextSettingsViewModel HeaderTextSettings { get { return headerTextSettingsViewModel; } }
        public TextSettingsViewModel TextSettings { get { return textSettingsViewModel; } }
        public MarginSettingsViewModel MarginSettings { get { return marginSettingsViewModel; } }

        public bool? CompletionStatus => completionStatusProperty.Value;

        /// <summary>
        /// Switching the header toggle to true makes all six header settings follow their defaults
        /// and disables editing; switching it to false reverses both.
        /// </summary>
        private void UpdateHeaderDefaults(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var selected = useHeaderTextDefaultsProperty.Value;
            headerTextSettingsViewModel.FontFamily.UseDefault = selected;
            headerTextSettingsViewModel.FontSize.UseDefault = selected;
            headerTextSettingsViewModel.HorizontalAlignment.UseDefault = selected;
            headerTextSettingsViewModel.Bold.UseDefault = selected;
            headerTextSettingsViewModel.Italic.UseDefault = selected;
            headerTextSettingsViewModel.Underlined.UseDefault = selected;
            headerTextSettingsViewModel.SettingsEnabled = !selected;
        }

        /// <summary>
        /// Same as UpdateHeaderDefaults for body text; here the enabled state is set before the six
        /// settings.
        /// </summary>
        private void UpdateTextDefaults(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var selected = useTextDefaultsProperty.Value;
            textSettingsViewModel.SettingsEnabled = !selected;
            textSettingsViewModel.FontFamily.UseDefault = selected;
            textSettingsViewModel.FontSize.UseDefault = selected;
            textSettingsViewModel.HorizontalAlignment.UseDefault = selected;
            textSettingsViewModel.Bold.UseDefault = selected;
            textSettingsViewModel.Italic.UseDefault = selected;
            textSettingsViewModel.Underlined.UseDefault = selected;
        }

        /// <summary>
        /// Cancel and Ok can always run; nothing here checks whether the input is valid.
        /// </summary>
        private void CanCancelExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Nothing is saved, so the configuration keeps its earlier values.
        /// </summary>
        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            completionStatusProperty.Value = false;
        }

        private void CanOkExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Saving comes first, so anything reacting to CompletionStatus becoming true already
            // sees the saved configuration.
            SaveChanges();
            completionStatusProperty.Value = true;
        }

        private void SaveChanges()
        {
            // Only the two flags are written here directly; every other value is saved by its own
            // child view model.
            configuration.UseHeaderTextDefaults = useHeaderTextDefaultsProperty.Value;
            configuration.UseTextDefaults = useTextDefaultsProperty.Value;
            headerTextSettingsViewModel.SaveChanges();
            textSettingsViewModel.SaveChanges();
            marginSettingsViewModel.SaveChanges();
        }

        public override void Dispose()
        {
            base.Dispose();
            configModelPropertyFactory.Dispose();
            viewModelPropertyFactory.Dispose();
            headerTextSettingsViewModel.Dispose();
            textSettingsViewModel.Dispose();
            marginSettingsViewModel.Dispose();

            // The handlers come off after the children have been disposed.
            useHeaderTextDefaultsProperty.PropertyChanged -= UpdateHeaderDefaults;
            useTextDefaultsProperty.PropertyChanged -= UpdateTextDefaults;
        }
    }
}
