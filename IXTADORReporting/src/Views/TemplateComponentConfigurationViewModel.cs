/*
 * Edits a template component's configuration in a dialog: the constructor copies each
 * configuration value into a change-tracked property and builds header and body text settings
 * models plus the report component's own configuration view model. Setters and property-change
 * handlers keep the enabled state and use-default flags of the two text settings in step with
 * their checkboxes. Cancel, Ok and window closing share the closeHandled flag, and each path that
 * finishes sets CompletionStatus to true. Ok first checks a configuration built from the edited
 * values and writes to the component only when that check returns no errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.BrisaLor.Properties;

namespace ValbeLia.BrisaLor.Views
{
    public class TemplateComponentConfigurationViewModel : ViewModel
    {
        /// <summary>
        /// Passed when registering class command bindings and creating the routed commands, so both
        /// are tied to this view model type.
        /// </summary>
        private static readonly Type ClassType = typeof (TemplateComponentConfigurationViewModel);
        /// <summary>
        /// Property names are taken from lambdas, so they follow renames; they key the
        /// factory-created properties and the name checks in RaisePropertyChangedEvent.
        /// </summary>
        public static readonly string CompletionStatusPropertyName =
            TypeUtil.GetPropertyName<TemplateComponentConfigurationViewModel>(x => x.CompletionStatus);

        public static readonly string DisplayHeaderPropertyName =
            TypeUtil.GetPropertyName<TemplateComponentConfigurationViewModel>(x => x.DisplayHeader);

        public static readonly string HeaderPropertyName =
            TypeUtil.GetPropertyName<TemplateComponentConfigurationViewModel>(x => x.Header);

        public static readonly string UseHeaderTextDefaultsPropertyName =
            TypeUtil.GetPropertyName<TemplateComponentConfigurationViewModel>(x => x.UseHeaderTextDefaults);

        public static readonly string UseTextDefaultsPropertyName =
            TypeUtil.GetPropertyName<TemplateComponentConfigurationViewModel>(x => x.UseTextDefaults);

        public static readonly string ShowLabelsPropertyName =
            TypeUtil.GetPropertyName<TemplateComponentConfigurationViewModel>(x => x.ShowLabels);

        public static readonly string UseDynamicLayoutPropertyName =
            TypeUtil.GetPropertyName<TemplateComponentConfigurationViewModel>(x => x.UseDynamicLayout);

        public static readonly string UseOverflowLayoutPropertyName =
            TypeUtil.GetPropertyName<TemplateComponentConfigurationViewModel>(x => x.UseOverflowLayout);



        public static readonly RoutedUICommand CancelCommand =
            GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");

        public static readonly RoutedUICommand OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");

        /// <summary>
        /// Pairs each table sizing phrase shown to the user with the bool stored in
        /// UseDynamicLayout: auto sizing maps to true, fixed sizing to false.
        /// </summary>
        private static readonly List<Tuple<string, bool>> TableSizingTupples = new List<Tuple<string, bool>>
        {
            new Tuple<string, bool>(Resources.AutoSizingPhrase, true),
            new Tuple<string, bool>(Resources.FixedSizingPhrase, false)
        };

        /// <summary>
        /// Nullable and created without an initial value; it is only ever set to true, when the
        /// dialog is done.
        /// </summary>
        private readonly Property<bool?> completionStatusProperty;
        private readonly ViewModelProperty<bool> displayHeaderProperty;
        private readonly ViewModelProperty<string> headerProperty;
        private readonly ViewModelProperty<bool> useHeaderTextDefaultsProperty;
        private readonly ViewModelProperty<bool> useTextDefaultsProperty;
        private readonly ViewModelProperty<bool> showLabelsProperty;
        /// <summary>
        /// Exposes a sizing phrase for display, while MappedValue gives the bool that is verified
        /// and saved.
        /// </summary>
        private readonly MappedViewModelProperty<string, bool> useDynamicLayoutProperty;
        private readonly ViewModelProperty<bool> useOverflowLayoutProperty;
        private readonly TextSettingsViewModel headerTextSettingsViewModel;
        private readonly TextSettingsViewModel textSettingsViewModel;
        private readonly IReportComponentConfigurationViewModel reportComponentConfigurationViewModel;
        private readonly IReportComponentViewModel reportComponentViewModel;
        private readonly TemplateComponent templateComponent;
        /// <summary>
        /// Set when Cancel or Ok starts handling, so the close event that follows does not run the
        /// cancel logic a second time; cleared again whenever the dialog must stay open.
        /// </summary>
        private bool closeHandled;
        public IMessageBoxService MessageBoxService { get; private set; }
        /// <summary>
        /// Raises change notifications through OnPropertyChangedEvent for every property it
        /// creates; disposed in Dispose.
        /// </summary>
        private ViewModelPropertyFactory<TemplateComponentConfigurationViewModel> propertyFactory;

        public TemplateComponentConfigurationViewModel(TemplateComponent templateComponent,
                                                       IMessageBoxService messageBoxService)
        {
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted);
            this.templateComponent = templateComponent;
            var configuration = templateComponent.Configuration;

            reportComponentConfigurationViewModel = templateComponent.ReportComponent.CreateReportComponentConfigurationViewModel();

            // When the report component's header is the tympanometry properties phrase, the
            // configuration header itself is replaced before headerProperty reads it. This writes
            // to the model before Ok, and because headerProperty starts from the new value,
            // IsChanged does not report it.
            if (Equals(reportComponentConfigurationViewModel.Header, Resources.WBStandardTympanometryPropertiesPhrase))
            {
                templateComponent.Configuration.Header = Resources.WBStandardStandardReportHeader;
            }

            // Built with the design-time data provider; in this class it is only asked whether it
            // changed and then disposed.
            reportComponentViewModel =
                templateComponent.ReportComponent.CreateReportComponentViewModel(true,
                                                                                 ReportingFactory.Instance.
                                                                                     DesignTimeDataProvider);

            // All properties must exist before the PropertyChanged subscriptions below and before
            // any getter or setter runs.
            propertyFactory = new ViewModelPropertyFactory<TemplateComponentConfigurationViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
            propertyFactory.CreateProperty(DisplayHeaderPropertyName, Resources.DisplayHeaderPhrase,
                                           Resources.DisplayHeaderToolTip, out displayHeaderProperty,
                                           configuration.DisplayHeader);
            propertyFactory.CreateProperty(HeaderPropertyName, Resources.HeaderPhrase, Resources.HeaderToolTip,
                                           out headerProperty, templateComponent.Configuration.Header);
            propertyFactory.CreateProperty(UseHeaderTextDefaultsPropertyName, Resources.UseHeaderDefaultsPhrase,
                                           Resources.UseHeaderDefaultsPhrase, out useHeaderTextDefaultsProperty,
                                           configuration.UseHeaderTextDefaults);

            propertyFactory.CreateProperty(UseTextDefaultsPropertyName, Resources.UseTextDefaultsPhrase,
                                           Resources.UseTextDefaultsToolTip, out useTextDefaultsProperty,
                                           configuration.UseTextDefaults);
            propertyFactory.CreateProperty(ShowLabelsPropertyName, Resources.ShowLabelsPhrase,
                                           Resources.ShowLabelsToolTip, out showLabelsProperty,
                                           templateComponent.Configuration.ShowLabels);
            // The Mapper turns the stored bool into its phrase for the initial value, using
            // TableSizingTupples in both directions.
            propertyFactory.CreateProperty(UseDynamicLayoutPropertyName, Resources.TableSizingPhrase,
                                           Resources.TableSizingTooltip, out useDynamicLayoutProperty,
                                           new Mapper<string, bool>(TableSizingTupples),
                                           configuration.UseDynamicLayout);
            propertyFactory.CreateProperty(UseOverflowLayoutPropertyName, Resources.AllowOverflowPhrase,
                                           Resources.AllowOverflowTooltip, out useOverflowLayoutProperty,
                                           configuration.UseOverflowLayout);
            // Header font settings are editable only when the header is shown and not using
            // defaults: DisplayHeader true and UseHeaderTextDefaults false enable them, and any
            // other combination disables them.
            headerTextSettingsViewModel = new TextSettingsViewModel(configuration.HeaderTextSettings,
                                                                    configuration.TemplateConfiguration.
                                                                                  HeaderTextSettings)
            {
                SettingsEnabled = configuration.DisplayHeader && !configuration.UseHeaderTextDefaults
            };
            // Body text settings also need the configuration to require text configuration before
            // they are enabled.
            textSettingsViewModel = new TextSettingsViewModel(configuration.TextSettings,
                                                              configuration.TemplateConfiguration.TextSettings)
            {
                SettingsEnabled = !configuration.UseTextDefaults && configuration.RequiresTextConfiguration
            };
            // Keeps each font setting's UseDefault flag in line with its checkbox; the handlers
            // are removed in Dispose.
            useHeaderTextDefaultsProperty.PropertyChanged += UpdateHeaderDefaults;
            useTextDefaultsProperty.PropertyChanged += UpdateTextDefaults;

            MessageBoxService = messageBoxService;
        }

        public IReportComponentConfigurationViewModel ReportComponentConfigurationViewModel
        {
            get { return reportComponentConfigurationViewModel; }
        }

        public string ConfigurationHeader
        {
            get { return ReportComponentConfigurationViewModel.Header; }
        }

        public bool DisplayHeader
        {
            get { return displayHeaderProperty.Value; }
            set
            {
                displayHeaderProperty.Value = value;
                // Applies the same enable rule as the constructor, with the new DisplayHeader
                // value.
                HeaderTextSettings.SettingsEnabled = value && !UseHeaderTextDefaults;
            }
        }

        public IViewModelProperty<string> Header
        {
            get { return headerProperty; }
        }

        public bool UseHeaderTextDefaults
        {
            get { return useHeaderTextDefaultsProperty.Value; }
            set
            {
                useHeaderTextDefaultsProperty.Value = value;
                // Applies the same enable rule as the constructor, with the new
                // UseHeaderTextDefaults value.
                HeaderTextSettings.SettingsEnabled = DisplayHeader && !value;
            }
        }

        public TextSettingsViewModel HeaderTextSettings
        {
            get { return headerTextSettingsViewModel; }
        }

        public IViewModelProperty<bool> ShowLabels
        {
            get { return showLabelsProperty; }
        }

        public bool UseTextDefaults
        {
            get { return useTextDefaultsProperty.Value; }
            set
            {
                useTextDefaultsProperty.Value = value;
                // Body text settings are enabled whenever defaults are turned off.
                TextSettings.SettingsEnabled = !value;
            }
        }

        public TextSettingsViewModel TextSettings
        {
            get { return textSettingsViewModel; }
        }

        public IMappedViewModelProperty<string, bool> UseDynamicLayout
        {
            get { return useDynamicLayoutProperty; }
        }

        public IViewModelProperty<bool> UseOverflowLayout
        {
            get { return useOverflowLayoutProperty; }
        }
    
        public bool RequiresTextConfiguration
        {
            get { return templateComponent.Configuration.RequiresTextConfiguration; }
        }

        public bool RequiresLabels
        {
            get { return templateComponent.RequiresLabels; }
        }

        public bool RequiresHeader
        {
            get { return templateComponent.RequiresHeader; }
        }

        public bool RequiresDynamicLayout
        {
            get { return templateComponent.Configuration.RequiresDynamicLayout; }
        }

        public bool? CompletionStatus
        {
            get { return completionStatusProperty.Value; }
        }

        public bool RequiresOverflowLayout
        {
            get { return templateComponent.Configuration.RequiresOverflowLayout; }
        }

        public bool HasConfigurationItems
        {
            get { return ReportComponentConfigurationViewModel.HasConfigurationItems; }
        }

        /// <summary>
        /// True only when the component has a header or text to configure and the report component
        /// also has its own configuration items.
        /// </summary>
        public bool RequiresHeaderOrTextAndConfigurationItems
        {
            get
            {
                return (templateComponent.RequiresHeader || templateComponent.Configuration.RequiresTextConfiguration) &&
                       ReportComponentConfigurationViewModel.HasConfigurationItems;
            }
        }

        /// <summary>
        /// Copies the header defaults checkbox onto the UseDefault flag of all six header font
        /// settings, so turning the checkbox on makes every one of them use the template's
        /// defaults.
        /// </summary>
        private void UpdateHeaderDefaults(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var useDefaults = useHeaderTextDefaultsProperty.Value;
            headerTextSettingsViewModel.FontFamily.UseDefault = useDefaults;
            headerTextSettingsViewModel.FontSize.UseDefault = useDefaults;
            headerTextSettingsViewModel.HorizontalAlignment.UseDefault = useDefaults;
            headerTextSettingsViewModel.Bold.UseDefault = useDefaults;
            headerTextSettingsViewModel.Italic.UseDefault = useDefaults;
            headerTextSettingsViewModel.Underlined.UseDefault = useDefaults;
        }

        /// <summary>
        /// Copies the text defaults checkbox onto the UseDefault flag of all six body font
        /// settings, in the same way as the header handler.
        /// </summary>
        private void UpdateTextDefaults(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var useDefaults = useTextDefaultsProperty.Value;
            textSettingsViewModel.FontFamily.UseDefault = useDefaults;
            textSettingsViewModel.FontSize.UseDefault = useDefaults;
            textSettingsViewModel.HorizontalAlignment.UseDefault = useDefaults;
            textSettingsViewModel.Bold.UseDefault = useDefaults;
            textSettingsViewModel.Italic.UseDefault = useDefaults;
            textSettingsViewModel.Underlined.UseDefault = useDefaults;
        }

        /// <summary>
        /// After the normal notification, a change to DisplayHeader or UseHeaderTextDefaults also
        /// raises UseHeaderTextDefaults, so bindings that depend on it refresh; a change to
        /// UseHeaderTextDefaults therefore notifies twice.
        /// </summary>
        protected override void RaisePropertyChangedEvent(System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            base.RaisePropertyChangedEvent(propertyChangedEventArgs);

            if (propertyChangedEventArgs.PropertyName == DisplayHeaderPropertyName ||
                propertyChangedEventArgs.PropertyName == UseHeaderTextDefaultsPropertyName)
            {
                // cause a dependent property to update
                base.RaisePropertyChangedEvent(UseHeaderTextDefaultsPropertyName);
            }
        }

        /// <summary>
        /// Handles the window closing. If Cancel or Ok already set closeHandled, the flag is
        /// consumed and nothing else happens; otherwise closing is treated as Cancel. The event is
        /// never cancelled here.
        /// </summary>
        internal void CloseExecuted(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (closeHandled)
            {
                closeHandled = false;
                return;
            }
            CancelExecuted();
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CancelExecuted();
        }

        /// <summary>
        /// With unsaved edits, asks whether to discard them: Yes completes the dialog and No clears
        /// closeHandled so a later close asks again. Nothing is written to the component on either
        /// answer.
        /// </summary>
        private void CancelExecuted()
        {
            closeHandled = true;
            if (IsChanged())
            {
                MessageBoxService.Message = Resources.CancelChangesPrompt;
                // The prompt's answer arrives later through these callbacks, so the method returns
                // straight after showing the dialog.
                MessageBoxService.Yes = () => { completionStatusProperty.Value = true; };
                MessageBoxService.No = () => { closeHandled = false; };
                MessageBoxService.ShowDialog();
                return;
            }

            completionStatusProperty.Value = true;
        }

        /// <summary>
        /// True as soon as any one of the tracked parts reports a change; the OR stops at the first
        /// true.
        /// </summary>
        private bool IsChanged()
        {
            return ReportComponentConfigurationViewModel.IsChanged() ||
                    reportComponentViewModel.IsChanged() ||
                    headerTextSettingsViewModel.IsChanged() ||
                    useHeaderTextDefaultsProperty.IsChanged() ||
                    textSettingsViewModel.IsChanged() ||
                    useTextDefaultsProperty.IsChanged() ||
                    displayHeaderProperty.IsChanged() ||
                    showLabelsProperty.IsChanged() ||
                    headerProperty.IsChanged() ||
                    useOverflowLayoutProperty.IsChanged() ||
                    UseDynamicLayout.IsChanged();
        }

        /// <summary>
        /// Called after saving, so a later Cancel does not prompt about edits that are already
        /// stored.
        /// </summary>
        private void ResetIsChanged()
        {
            ReportComponentConfigurationViewModel.ResetIsChanged();
            headerTextSettingsViewModel.ResetIsChanged();
            useHeaderTextDefaultsProperty.ResetIsChanged();
            textSettingsViewModel.ResetIsChanged();
            useTextDefaultsProperty.ResetIsChanged();
            displayHeaderProperty.ResetIsChanged();
            showLabelsProperty.ResetIsChanged();
            headerProperty.ResetIsChanged();
            useOverflowLayoutProperty.ResetIsChanged();

        }

        /// <summary>
        /// Without changes the dialog completes with no verification or save. With changes, the
        /// first verification error is shown and the dialog stays open; otherwise the edits are
        /// saved before it completes.
        /// </summary>
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            closeHandled = true;
            if (!IsChanged())
            {
                completionStatusProperty.Value = true;
                return;
            }

            // The sequence is turned into an array so that Any and First do not each enumerate it.
            var errors = VerifyChanges().ToArray();
            if (errors.Any())
            {
                ReportingFactory.Instance.TemplateDialogService.ShowTemplateError(errors.First().Error);
                closeHandled = false;
                return;
            }
            
            SaveChanges();

            completionStatusProperty.Value = true;
        }

        /// <summary>
        /// Builds a new configuration from the current one with the edited values set on it and
        /// lets the component check that, so the component's own configuration gets no assignments
        /// while verifying.
        /// </summary>
        private IEnumerable<ConfigurationError> VerifyChanges()
        {
            var configuration =
                new TemplateComponentConfiguration(templateComponent.Configuration)
                {
                    DisplayHeader = displayHeaderProperty.Value,
                    Header = headerProperty.Value,
                    UseHeaderTextDefaults = useHeaderTextDefaultsProperty.Value,
                    ShowLabels = showLabelsProperty.Value,
                    UseTextDefaults = useTextDefaultsProperty.Value,
                    UseDynamicLayout = useDynamicLayoutProperty.MappedValue,
                    UseOverflowLayout = useOverflowLayoutProperty.Value
                };

            return
                templateComponent.VerifyConfiguration(configuration);
        }

        /// <summary>
        /// Writes the edited values to the component's configuration, then has the text settings
        /// and the report component configuration save their own edits, and clears the change flags
        /// last.
        /// </summary>
        private void SaveChanges()
        {
            // save settings
            templateComponent.Configuration.DisplayHeader = displayHeaderProperty.Value;
            templateComponent.Configuration.Header = headerProperty.Value;
            templateComponent.Configuration.UseHeaderTextDefaults = useHeaderTextDefaultsProperty.Value;
            templateComponent.Configuration.ShowLabels = showLabelsProperty.Value;
            templateComponent.Configuration.UseTextDefaults = useTextDefaultsProperty.Value;
            templateComponent.Configuration.UseDynamicLayout = useDynamicLayoutProperty.MappedValue;
            templateComponent.Configuration.UseOverflowLayout = useOverflowLayoutProperty.Value;

            headerTextSettingsViewModel.SaveChanges();
            textSettingsViewModel.SaveChanges();
            ReportComponentConfigurationViewModel.SaveChanges();

            ResetIsChanged();
        }

        /// <summary>
        /// Unsubscribes the default handlers before disposing the models they touch, disposes the
        /// owned child view models and the property factory, and releases the message box service
        /// before the base class disposes.
        /// </summary>
        public override void Dispose()
        {
            useHeaderTextDefaultsProperty.PropertyChanged -= UpdateHeaderDefaults;
            useTextDefaultsProperty.PropertyChanged -= UpdateTextDefaults;
            (reportComponentConfigurationViewModel as IDisposable)?.Dispose();
            headerTextSettingsViewModel.Dispose();
            textSettingsViewModel.Dispose();
            (reportComponentViewModel as IDisposable)?.Dispose();
            MessageBoxService = null;
            propertyFactory.Dispose();

            base.Dispose();
        }
    }
}
