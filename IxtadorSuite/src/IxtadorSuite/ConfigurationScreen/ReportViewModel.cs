/*
 * Backs the report settings page of the configuration screen. At construction it reads the paper
 * size, the logo path and two font settings groups (header and body) from the shared configuration
 * singleton and exposes them as bindable properties. SaveChanges writes them back into a fresh
 * report configuration. Any change to the logo path reloads the preview image through the
 * property's change event. Three routed commands are created once per class in the static
 * constructor and bound to each instance in the constructor. The report location dialog writes its
 * results straight into the live report configuration as soon as it is confirmed, without waiting
 * for SaveChanges.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Printing;
using ValbeLia.IxtadorCore.Reports.Model;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using Ixtador.Wpf.Util;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

namespace ValbeLia.IxtadorSuite.ConfigurationScreen
{
    public class ReportViewModel : ViewModel
    {
        /// <summary>
        /// Owner type for the routed commands and for their class command bindings.
        /// </summary>
        private static readonly Type ClassType = typeof(ReportViewModel);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The property names are resolved from lambda expressions in the static constructor. They
        /// key the properties created by the factory and the change notifications raised for them.
        /// </summary>
        public static readonly string LogoPathPropertyName;
        public static readonly string PaperSizePropertyName;
        public static readonly string ImagePropertyName;
        public static readonly RoutedUICommand LogoBrowseCommand;
        public static readonly RoutedUICommand LogoClearCommand;
        public static readonly RoutedUICommand ReportLocationDialogCommand;
        private readonly PrincipalHolder<Configuration> configurationHolder;
        private readonly IReportManagerPlugin reportManager;
        private readonly FacilityViewModel facilityViewModel;
        /// <summary>
        /// Supplied by the view through the write-only OpenImageFileDialogService property. While
        /// it is null, the browse command is disabled.
        /// </summary>
        private IFileNameDialogService openImageFileDialogService;
        private readonly ViewModelProperty<string> logoPathProperty;
        private readonly ViewModelProperty<PaperSize> paperSizeProperty;
        private readonly ViewModelProperty<ImageSource> imageProperty;
        private readonly TextSettingsViewModel headerTextSettingsViewModel;
        private readonly TextSettingsViewModel textSettingsViewModel;
        private ViewModelPropertyFactory<ReportViewModel> propertyFactory;

        private const string defaultLogoPath = "pack://application:,,,/RalvoVex;component/Resources/EmptyLogo.png";
        /// <summary>
        /// Loaded once in the static constructor and shared by every instance. UpdateImage shows it
        /// when a configured logo file fails to load.
        /// </summary>
        private static BitmapImage defaultLogoImage;

        static ReportViewModel()
        {
            LogoPathPropertyName = GetPropertyName(x => x.LogoPath);
            PaperSizePropertyName = GetPropertyName(x => x.PaperSize);
            ImagePropertyName = TypeUtil.GetPropertyName<ReportViewModel>(x => x.Image);

            LogoBrowseCommand = ClassType.CreateRoutedUICommand("LogoBrowse");
            LogoClearCommand = ClassType.CreateRoutedUICommand("LogoClear");
            ReportLocationDialogCommand = ClassType.CreateRoutedUICommand("ReportLocationDialog");

            // This runs inside the static constructor. If it throws, the type fails to initialize
            // and no ReportViewModel can be created.
            defaultLogoImage = ImageUtil.CreateBitmapImage(defaultLogoPath);
        }

        public ReportViewModel(IReportManagerPlugin reportManager)
        {
            RegisterClassCommandBinding(ClassType, LogoBrowseCommand, LogoBrowseExecuted, LogoBrowseCanExecute);
            RegisterClassCommandBinding(ClassType, LogoClearCommand, LogoClearExecuted, LogoClearCanExecute);
            RegisterClassCommandBinding(ClassType, ReportLocationDialogCommand, ReportLocationDialogExecute);

            Name = Resources.TemplatesPhrase;

            this.reportManager = reportManager;

            var configuration = Configuration.Instance;

            this.configurationHolder = new PrincipalHolder<Configuration>(configuration);

            // Hands the base class's notification method to the factory, so changes to the created
            // properties are raised on this view model.
            this.propertyFactory = new ViewModelPropertyFactory<ReportViewModel>(base.OnPropertyChangedEvent);

            // The choices are all PaperSize values, and the initial selection is the configured
            // one.
            this.propertyFactory.CreateProperty(PaperSizePropertyName, Resources.PaperSizePhrase, Resources.PaperSizeToolTip, out this.paperSizeProperty, Enumeration<PaperSize>.Values, configuration.ReportConfiguration.PaperSize);

            this.propertyFactory.CreateProperty(LogoPathPropertyName, string.Empty, string.Empty, out logoPathProperty, Configuration.Instance.LogoPath);

            // Starts as null. UpdateImage at the end of the constructor fills it in.
            this.propertyFactory.CreateProperty(ImagePropertyName, "", "", out imageProperty, null);

            // The subscription is made after the initial value is set, so loading the first image
            // needs the explicit UpdateImage call below. Later edits reload the image through this
            // handler.
            this.logoPathProperty.PropertyChanged += OnLogoPathPropertyChanged;

            // Header settings come from the ReportHeader* fields and body settings from the
            // Report* fields. SaveChanges maps the same pairs back, so a new field has to be added
            // in both places.
            var headerTextSettings = new TextSettings(new TextSettings.Initializer { FontFamily = configuration.ReportConfiguration.ReportHeaderFont, FontSize = configuration.ReportConfiguration.ReportHeaderFontSize, Bold = configuration.ReportConfiguration.ReportHeaderBold, Italic = configuration.ReportConfiguration.ReportHeaderItalic, Underlined = configuration.ReportConfiguration.ReportHeaderUnderlined, HorizontalAlignment = configuration.ReportConfiguration.ReportHeaderHorizontalAlignment });

            this.headerTextSettingsViewModel = new TextSettingsViewModel(headerTextSettings, null) { SettingsEnabled = true };

            var textSettings = new TextSettings(new TextSettings.Initializer { FontFamily = configuration.ReportConfiguration.ReportFont, FontSize = configuration.ReportConfiguration.ReportFontSize, Bold = configuration.ReportConfiguration.ReportBold, Italic = configuration.ReportConfiguration.ReportItalic, Underlined = configuration.ReportConfiguration.ReportUnderlined, HorizontalAlignment = configuration.ReportConfiguration.ReportHorizontalAlignment });

            this.textSettingsViewModel = new TextSettingsViewModel(textSettings, null) { SettingsEnabled = true };

            this.facilityViewModel = new FacilityViewModel();

            UpdateImage();
        }

        public TextSettingsViewModel HeaderTextSettingsViewModel { get { return this.headerTextSettingsViewModel; } }

        public TextSettingsViewModel TextSettingsViewModel { get { return this.textSettingsViewModel; } }

        public IViewModelProperty<string> LogoPath { get { return this.logoPathProperty; } }

        public IViewModelProperty<PaperSize> PaperSize { get { return this.paperSizeProperty; } }

        /// <summary>
        /// Write-only, because only the browse command uses the service.
        /// </summary>
        public IFileNameDialogService OpenImageFileDialogService { set { this.openImageFileDialogService = value; } }

        public FacilityViewModel FacilityViewModel { get { return this.facilityViewModel; } }

        /// <summary>
        /// Stored in imageProperty, so assignments raise notifications under ImagePropertyName.
        /// </summary>
        public ImageSource Image { set { this.imageProperty.Value = value; } get { return this.imageProperty.Value; } }

        private void OnLogoPathPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateImage();
        }

        /// <summary>
        /// Builds a new ReportConfiguration copied from the current one and overlays the edited
        /// values. It assigns the new object to the singleton and disposes the old one only at the
        /// end, after it has been copied and replaced. Values written by the report location dialog
        /// sit in the current object and so carry into the copy.
        /// </summary>
        public void SaveChanges()
        {
            var configuration = Configuration.Instance;

            var reportConfiguration = configuration.ReportConfiguration;

            configuration.ReportConfiguration = new ReportConfiguration(reportConfiguration)
            {
                LogoPath = LogoPath.Value,
                PaperSize = this.paperSizeProperty.Value,
                ReportFont = textSettingsViewModel.FontFamily.Value,
                ReportFontSize = textSettingsViewModel.FontSize.Value,
                ReportBold = textSettingsViewModel.Bold.Value,
                ReportItalic = textSettingsViewModel.Italic.Value,
                ReportUnderlined = textSettingsViewModel.Underlined.Value,
                ReportHorizontalAlignment = textSettingsViewModel.HorizontalAlignment.Value,
                ReportHeaderFont = headerTextSettingsViewModel.FontFamily.Value,
                ReportHeaderFontSize = headerTextSettingsViewModel.FontSize.Value,
                ReportHeaderBold = headerTextSettingsViewModel.Bold.Value,
                ReportHeaderItalic = headerTextSettingsViewModel.Italic.Value,
                ReportHeaderUnderlined = headerTextSettingsViewModel.Underlined.Value,
                ReportHeaderHorizontalAlignment = headerTextSettingsViewModel.HorizontalAlignment.Value,
            };

            // The logo is pushed to the configuration only when the path property reports a
            // change, so an untouched path causes no logo update.
            if(this.logoPathProperty.IsChanged())
            {
                Configuration.Instance.UpdateLogo(LogoPath.Value);
            }

            // Each child view model saves its own state after the report configuration has been
            // replaced.
            headerTextSettingsViewModel.SaveChanges();
            textSettingsViewModel.SaveChanges();

            this.facilityViewModel.Save();

            reportConfiguration.Dispose();
        }

        /// <summary>
        /// Does nothing when there is no dialog service or the dialog is cancelled. Assigning the
        /// chosen file name fires the path change handler, which reloads the preview.
        /// </summary>
        private void LogoBrowseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if(openImageFileDialogService != null)
            {
                if(openImageFileDialogService.ShowDialog())
                {
                    logoPathProperty.Value = openImageFileDialogService.FileName;
                }
            }
        }

        private void LogoBrowseCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = openImageFileDialogService != null;
        }

        private void LogoClearExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // An empty path makes UpdateImage set Image to null, not to the default logo.
            logoPathProperty.Value = string.Empty;
        }

        private void LogoClearCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while a logo path is set, so clearing an already empty path is never
            // offered.
            e.CanExecute = !string.IsNullOrEmpty(logoPathProperty.Value);
        }

        private void ReportLocationDialogExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The using block disposes the details view model once the dialog closes. Its values
            // are read inside the block, before that happens.
            using(var viewModel = new ReportFileDetailsViewModel())
            {
                var contentView = new ReportFileDetailsView();

                var window = WindowBuilder.CreateWindow(Resources.ReportFileDetailsPhrase, contentView, viewModel, null, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");

                WindowBuilder.FitWindowToScreen(window);

                // Applied after fitting to the screen, so the width cap overrides whatever width
                // the fit produced.
                window.MaxWidth = 600.0;

                var result = window.ShowDialog();

                // ShowDialog returns a nullable bool. Only an explicit true applies the values;
                // false or null leaves the configuration untouched.
                if(result.HasValue && result.Value)
                {
                    var configuration = Configuration.Instance;
                    // These assignments modify the current ReportConfiguration object directly, so
                    // they take effect immediately, independent of SaveChanges.
                    configuration.ReportConfiguration.ReportPath = viewModel.ReportPath.Value;
                    configuration.ReportConfiguration.ReportFileFormat = viewModel.ReportFileFormat.Value;
                    configuration.ReportConfiguration.ViewPrintReportFileFormat = viewModel.ViewPrintReportFileFormat.Value;
                    configuration.ReportConfiguration.ReportDefaultFolderOption = viewModel.ReportDefaultFolderOption.Value;
                    configuration.ReportConfiguration.ReportFileNameDelimiter = viewModel.ReportFileNameDelimiter.Value;
                    // Copied into a new list, so the configuration does not share the dialog's
                    // list instance.
                    configuration.ReportConfiguration.ReportFileNameFormat = new List<ReportFileNameOptions>(viewModel.SelectedList);
                }
            }
        }

        /// <summary>
        /// Accepts an object-returning lambda so the string-typed name constants can be resolved
        /// with one helper.
        /// </summary>
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ReportViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<ReportViewModel>(propertyExpression);
        }

        /// <summary>
        /// There are three outcomes. An empty path gives a null Image. A path that loads gives that
        /// bitmap. A path whose load throws is logged, and the shared default logo is shown
        /// instead. For example, clearing the path gives null, while a path to a missing file gives
        /// the default logo.
        /// </summary>
        private void UpdateImage()
        {
            if(!string.IsNullOrEmpty(logoPathProperty.Value))
            {
                try
                {
                    Image = ImageUtil.CreateBitmapImage(LogoPath.Value);
                }
                catch(Exception ex)
                {
                    Logger.Error(ex);
                    Logger.Warn("Unable to load Logo file; reverting to default");
                    Image = defaultLogoImage;
                }
            }
            else
            {
                Image = null;
            }
        }

        /// <summary>
        /// Detaches the logo handler so later path changes no longer reach this instance. Clearing
        /// Image at the end drops the reference to the loaded bitmap.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            configurationHolder.Dispose();
            logoPathProperty.PropertyChanged -= OnLogoPathPropertyChanged;
            this.headerTextSettingsViewModel.Dispose();
            this.textSettingsViewModel.Dispose();
            this.facilityViewModel.Dispose();
            this.Image = null;
        }
    }
}
