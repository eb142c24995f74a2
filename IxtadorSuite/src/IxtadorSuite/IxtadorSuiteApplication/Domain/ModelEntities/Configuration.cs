/*
 * Holds one shared, per-installation configuration object, created through the static field of a
 * nested holder class and reached through Instance. The private constructor builds the general,
 * audiometry, Corti, Flex, Brinodor9, report, tympanometry and video otoscope configurations and
 * wraps each in a PrincipalHolder. For each holder it subscribes one handler to both the holder's
 * change events, so the held configuration is saved after every reported change, and replacing the
 * held object also raises a change notification under this class's property name. Examiner,
 * reliability, location, physician and wireless values live in Property objects, and window
 * geometry and the last browsed template category go straight through Settings.Default. The logo
 * is kept as a permanent copy plus a uniquely named temporary copy whose path is exposed, and the
 * patient repository is chosen once from the command line.
 */
namespace ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.ComponentModel;
    using System.IO;
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.IxtadorCore;
    using ValbeLia.IxtadorCore.Configurations;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.ModelProperties;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Repositories;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Properties;
    using ValbeLia.IxtadorSuite.Source.Automation.OtoAccess;
    using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Repositories;
    using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
    using NLog;
    using Suite = ValbeLia.IxtadorSuiteCore.Configuration.Suite;

    /// <summary>
    /// Model data item for configuration information for a particular installation.
    /// </summary>
    public class Configuration : NotifyPropertyChanged, IConfiguration
    {
        // currently hard coding IXTADOR suite values in here
        private const string ManufacturerName = "ValbeLia";
        private const string ProgramName = "IXTADOR Suite";
        /// <summary>
        /// Joins the manufacturer and program names into a relative folder, which is then rooted
        /// under the roaming application data folder below.
        /// </summary>
        private static readonly string IxtadorSuiteApplicationPathFragment = Path.Combine(ManufacturerName, ProgramName);
        /// <summary>
        /// For example %APPDATA%\ValbeLia\IXTADOR Suite, per Windows user.
        /// </summary>
        public static readonly string IxtadorSuiteApplicationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), IxtadorSuiteApplicationPathFragment);
        /// <summary>
        /// Resolved beside the running executable's base directory rather than under the per-user
        /// data folder.
        /// </summary>
        public static readonly string HelpFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help.pdf");

        /// <summary>
        /// Property names are taken from lambda expressions so they follow renames. They are used
        /// both when creating the backing Property objects in the constructor and when raising
        /// change notifications. Static field initializers run in textual order before any instance
        /// exists, so the constructor can rely on them.
        /// </summary>
        public static readonly string LocationNamePropertyName = GetPropertyName(x => x.LocationName);
        public static readonly string LocationNamesPropertyName = GetPropertyName(x => x.LocationNames);
        public static readonly string ReliabilityPropertyName = GetPropertyName(x => x.Reliability);
        public static readonly string ReliabilitysPropertyName = GetPropertyName(x => x.ReliabilityNames);
        public static readonly string ExaminerNamePropertyName = GetPropertyName(x => x.ExaminerName);
        public static readonly string ExaminerNamesPropertyName = GetPropertyName(x => x.ExaminerNames);
        public static readonly string PhysicianNamePropertyName = GetPropertyName(x => x.PhysicianName);
        public static readonly string PhysicianNamesPropertyName = GetPropertyName(x => x.PhysicianNames);
        public static readonly string AudiometryConfigurationPropertyName = GetPropertyName(x => x.AudiometryConfiguration);
        public static readonly string TympanometryConfigurationPropertyName = GetPropertyName(x => x.TympanometryConfiguration);
        public static readonly string Brinodor9ConfigurationPropertyName = GetPropertyName(x => x.Brinodor9Configuration);
        public static readonly string CortiConfigurationPropertyName = GetPropertyName(x => x.CortiConfiguration);
        /// <summary>
        /// These two names are literal strings rather than derived from a lambda, so they must be
        /// kept equal to the FlexConfiguration and WirelessConnectionSupported property names by
        /// hand, or notifications will carry a name that no binding listens for.
        /// </summary>
        public static readonly string FlexConfigurationPropertyName = "FlexConfiguration";
        public static readonly string VideoOtoscopeConfigurationPropertyName = GetPropertyName(x => x.VideoOtoscopeConfiguration);
        public static readonly string WirelessConnectionSupportedName = "WirelessConnectionSupported";
        public static readonly string GeneralConfigurationPropertyName = GetPropertyName(x => x.GeneralConfiguration);
        public static readonly string ReportConfigurationPropertyName = GetPropertyName(x => x.ReportConfiguration);
        public static readonly string LogoPathPropertyName = GetPropertyName(x => x.LogoPath);

        /// <summary>
        /// NLog logger named after this class. It is shared by the instance members and by the
        /// static collection-migration helpers.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each holder owns the current configuration object of one kind. The public properties
        /// read and replace the holder's Principal, and the matching On...PropertyChangedEvent
        /// handler saves whatever object the holder holds at that moment.
        /// </summary>
        private readonly PrincipalHolder<IAudiometryConfiguration> audiometryConfigurationPrincipalHolder;
        private readonly PrincipalHolder<ITympanometryConfiguration> tympanometryConfigurationPrincipalHolder;
        private readonly PrincipalHolder<IBrinodor9Configuration> brinodor9ConfigurationPrincipalHolder;
        private readonly PrincipalHolder<ICortiConfiguration> cortiConfigurationPrincipalHolder;
        private readonly PrincipalHolder<IGeneralConfiguration> generalConfigurationPrincipalHolder;
        private readonly PrincipalHolder<IReportConfiguration> reportConfigurationPrincipalHolder;
        private readonly PrincipalHolder<IFlexConfiguration> flexConfigurationPrincipalHolder;
        private readonly PrincipalHolder<IVideoOtoscopeConfiguration> videoOtoscopeConfigurationPrincipalHolder;

        private readonly Property<string> examinerNameProperty;
        private readonly Property<string> locationNameProperty;
        private readonly Property<string> reliabilityNameProperty;
        private readonly Property<string> physicianNameProperty;
        private readonly Property<bool> wirelesConnectionSupportedProperty;
        private readonly IPatientRepository<global::ValbeLia.IxtadorCore.Domain.ModelEntities.Patient> patientRepository;
        /// <summary>
        /// Fixed at pure-tone low frequency and never reassigned, so TestType always returns this
        /// value.
        /// </summary>
        private readonly TestType testType = TestType.PureToneLowFrequency;

        private readonly Property<string> logoPathProperty;

        /// <summary>
        /// Path of the current temporary logo copy. It is null until UpdateLogo first receives an
        /// existing file, and it is set to empty by ReleaseLogoFile; UpdateLogo deletes the
        /// previous copy it names after a successful swap.
        /// </summary>
        private string logoTempFilePath;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        private Configuration()
        {
            // Records the full command line at startup, which also shows whether the otoAccess
            // option used below was present.
            Logger.Info("command line: " + Environment.CommandLine);

            // Creates the repository folder and any missing parent folders; the call does nothing
            // when the folder already exists.
            Directory.CreateDirectory(ConfigurationUtil.IxtadorSuiteRepositoryPath);

            // Each configuration follows the same pattern: it is created by its factory, wrapped,
            // and then wired to one handler through both events. PrincipalsPropertiesChanged
            // covers changes inside the held object, and PropertyChanged covers the holder itself,
            // including replacement of the principal.
            var tesGeneralConfiguration = Suite.GeneralConfiguration.CreateGeneralConfiguration();
            this.generalConfigurationPrincipalHolder = new PrincipalHolder<IGeneralConfiguration>(tesGeneralConfiguration);
            this.generalConfigurationPrincipalHolder.PrincipalsPropertiesChanged += this.OnGeneralConfigurationPropertyChangedEvent;
            this.generalConfigurationPrincipalHolder.PropertyChanged += this.OnGeneralConfigurationPropertyChangedEvent;

            var tesAudiometryConfiguration = Suite.AudiometryConfiguration.CreateAudiometryConfiguration();
            this.audiometryConfigurationPrincipalHolder = new PrincipalHolder<IAudiometryConfiguration>(tesAudiometryConfiguration);
            this.audiometryConfigurationPrincipalHolder.PrincipalsPropertiesChanged += this.OnAudiometryConfigurationPropertyChangedEvent;
            this.audiometryConfigurationPrincipalHolder.PropertyChanged += this.OnAudiometryConfigurationPropertyChangedEvent;

            var tesCortiConfiguration = Suite.CortiConfiguration.CreateCortiConfiguration();
            this.cortiConfigurationPrincipalHolder = new PrincipalHolder<ICortiConfiguration>(tesCortiConfiguration);
            this.cortiConfigurationPrincipalHolder.PrincipalsPropertiesChanged += this.OnCortiConfigurationPropertyChangedEvent;
            this.cortiConfigurationPrincipalHolder.PropertyChanged += this.OnCortiConfigurationPropertyChangedEvent;

            var tesFlexConfiguration = Suite.FlexConfiguration.CreateFlexConfiguration();
            this.flexConfigurationPrincipalHolder = new PrincipalHolder<IFlexConfiguration>(tesFlexConfiguration);
            this.flexConfigurationPrincipalHolder.PrincipalsPropertiesChanged += this.OnFlexConfigurationPropertyChangedEvent;
            this.flexConfigurationPrincipalHolder.PropertyChanged += this.OnFlexConfigurationPropertyChangedEvent;

            var tesBrinodor9Configuration = Suite.Brinodor9Configuration.CreateBrinodor9Configuration();
            this.brinodor9ConfigurationPrincipalHolder = new PrincipalHolder<IBrinodor9Configuration>(tesBrinodor9Configuration);
            this.brinodor9ConfigurationPrincipalHolder.PrincipalsPropertiesChanged += this.OnBrinodor9ConfigurationPropertyChangedEvent;
            this.brinodor9ConfigurationPrincipalHolder.PropertyChanged += this.OnBrinodor9ConfigurationPropertyChangedEvent;

            var tesReportConfiguration = Suite.ReportConfiguration.CreateReportConfiguration();
            this.reportConfigurationPrincipalHolder = new PrincipalHolder<IReportConfiguration>(tesReportConfiguration);
            this.reportConfigurationPrincipalHolder.PrincipalsPropertiesChanged += this.OnReportConfigurationPropertyChangedEvent;
            this.reportConfigurationPrincipalHolder.PropertyChanged += this.OnReportConfigurationPropertyChangedEvent;

            var tesTympanometryConfiguration = Suite.TympanometryConfiguration.CreateTympanometryConfiguration();
            this.tympanometryConfigurationPrincipalHolder = new PrincipalHolder<ITympanometryConfiguration>(tesTympanometryConfiguration);
            this.tympanometryConfigurationPrincipalHolder.PrincipalsPropertiesChanged += this.OnTympanometryConfigurationPropertyChangedEvent;
            this.tympanometryConfigurationPrincipalHolder.PropertyChanged += this.OnTympanometryConfigurationPropertyChangedEvent;

            var tesVideoOtoscopeConfiguration = Suite.VideoOtoscopeConfiguration.CreateVideoOtoscopeConfiguration();
            this.videoOtoscopeConfigurationPrincipalHolder = new PrincipalHolder<IVideoOtoscopeConfiguration>(tesVideoOtoscopeConfiguration);
            this.videoOtoscopeConfigurationPrincipalHolder.PrincipalsPropertiesChanged += this.OnVideoOtoscopeConfigurationPropertyChangedEvent;
            this.videoOtoscopeConfigurationPrincipalHolder.PropertyChanged += this.OnVideoOtoscopeConfigurationPropertyChangedEvent;

            // The factory registers OnPropertyChangedEvent as the change callback for every
            // property it creates. Examiner and location start from the last values kept in user
            // settings, reliability and physician start empty on every run, and wireless support
            // defaults to true.
            var propertyFactory = new PropertyFactory<Configuration>(this.OnPropertyChangedEvent);
            propertyFactory.CreateProperty(ExaminerNamePropertyName, out this.examinerNameProperty, ShortText.CreateShortText(Settings.Default.LastExaminerName));
            propertyFactory.CreateProperty(ReliabilityPropertyName, out this.reliabilityNameProperty, ShortText.CreateShortText(string.Empty));
            propertyFactory.CreateProperty(LocationNamePropertyName, out this.locationNameProperty, ShortText.CreateShortText(Settings.Default.LastCompanyLocation));
            propertyFactory.CreateProperty(PhysicianNamePropertyName, out this.physicianNameProperty, ShortText.CreateShortText(string.Empty));
            propertyFactory.CreateProperty(WirelessConnectionSupportedName, out this.wirelesConnectionSupportedProperty, true);

            // The logo property is built directly rather than through the factory, starting from
            // null, and UpdateLogo is the only code here that assigns it.
            this.logoPathProperty = new Property<string>(LogoPathPropertyName, null);
            // Loads the previously stored logo. If the permanent file exists, it is copied to a
            // fresh temporary file and not copied onto itself; if not, the property becomes empty.
            this.UpdateLogo(PermanentLogoPath);
            // Runs after UpdateLogo so the report configuration receives the temporary copy's
            // path, or empty when no logo is stored. Later changes to LogoPath are not passed to
            // the report configuration here.
            tesReportConfiguration.LogoPath = this.logoPathProperty.Value;

            try
            {
                // Application.Current is null, or not of this type, when the code runs outside the
                // suite application, for example in tests; the file-system repository is then
                // chosen.
                var app = Application.Current as IxtadorSuiteApp;
                // The otoAccess command-line option selects the OtoAccess-backed repository.
                // Otherwise patients are stored as files under PatientRepositoryPath, read and
                // written through the crypto reader/writer factory.
                if (app != null && CommandLineUtil.FindOption("otoAccess", app.CommandLineArguments))
                {
                    this.patientRepository = new OtoAccessRepository();
                }
                else
                {
                    this.patientRepository = new FileSystemPatientRepository(
                        ConfigurationUtil.PatientRepositoryPath,
                        new CryptoTextReaderWriterFactory(),
                        SuiteObjectFactory.Instance);
                }
            }
            catch (Exception ex)
            {
                // The full exception text is logged and then rethrown. Because the constructor
                // runs inside a static field initializer, callers of Instance receive it wrapped
                // in a TypeInitializationException, and the instance cannot be created again in
                // that application domain.
                var message = string.Format("{0}", ex);
                Logger.Warn(message);
                throw;
            }
        }

        #endregion Constructor -------------------------------------------------------------------------------------

        #region Singleton Construction -----------------------------------------------------------------------------

        /// <summary>
        /// Every caller shares this one instance; the constructor is private, so SingletonHelper is
        /// the only place that creates it.
        /// </summary>
        public static Configuration Instance => SingletonHelper.instance;

        #endregion Singleton Construction --------------------------------------------------------------------------

        #region IConfiguration Interface

        /// <summary>
        /// The setter replaces the held object. The handler below reacts when the holder reports
        /// its principal-name change, raises TympanometryConfiguration and saves the new object.
        /// </summary>
        public ITympanometryConfiguration TympanometryConfiguration
        {
            get { return this.tympanometryConfigurationPrincipalHolder.Principal; }
            set { this.tympanometryConfigurationPrincipalHolder.Principal = value; }
        }

        public IAudiometryConfiguration AudiometryConfiguration
        {
            get { return this.audiometryConfigurationPrincipalHolder.Principal; }
            set { this.audiometryConfigurationPrincipalHolder.Principal = value; }
        }

        public IBrinodor9Configuration Brinodor9Configuration
        {
            get { return this.brinodor9ConfigurationPrincipalHolder.Principal; }
            set { this.brinodor9ConfigurationPrincipalHolder.Principal = value; }
        }

        public ICortiConfiguration CortiConfiguration
        {
            get { return this.cortiConfigurationPrincipalHolder.Principal; }
            set { this.cortiConfigurationPrincipalHolder.Principal = value; }
        }

        public IFlexConfiguration FlexConfiguration
        {
            get { return this.flexConfigurationPrincipalHolder.Principal; }
            set { this.flexConfigurationPrincipalHolder.Principal = value; }
        }

        public IVideoOtoscopeConfiguration VideoOtoscopeConfiguration
        {
            get { return this.videoOtoscopeConfigurationPrincipalHolder.Principal; }
            set { this.videoOtoscopeConfigurationPrincipalHolder.Principal = value; }
        }

        /// <summary>
        /// Backed by a Property created through the factory, so setting it goes through
        /// OnPropertyChangedEvent. It is not written to user settings and starts as true on every
        /// run.
        /// </summary>
        public bool WirelessConnectionSupported
        {
            get
            {
                return this.wirelesConnectionSupportedProperty.Value;
            }

            set
            {
                this.wirelesConnectionSupportedProperty.Value = value;
            }
        }

        public IGeneralConfiguration GeneralConfiguration
        {
            get { return this.generalConfigurationPrincipalHolder.Principal; }
            set { this.generalConfigurationPrincipalHolder.Principal = value; }
        }

        public IReportConfiguration ReportConfiguration
        {
            get { return this.reportConfigurationPrincipalHolder.Principal; }
            set { this.reportConfigurationPrincipalHolder.Principal = value; }
        }

        /// <summary>
        /// The category is stored in settings as its moniker string and converted back to a
        /// TemplateCategory on each read.
        /// </summary>
        public TemplateCategory TemplateBrowserLastBrowsedCategory
        {
            get
            {
                return Enumeration<TemplateCategory>.Convert(
                    Settings.Default.TemplateBrowserLastBrowsedCategory);
            }

            set
            {
                // A null category stores a null moniker. The equality check skips the write and
                // the settings save when the moniker is unchanged.
                string moniker = value?.Moniker;
                if (Equals(Settings.Default.TemplateBrowserLastBrowsedCategory, moniker))
                {
                    return;
                }

                Settings.Default.TemplateBrowserLastBrowsedCategory = moniker;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// The setter updates the bound property and the remembered last examiner, but it does not
        /// call Save. The value only reaches disk when some later code calls Settings.Default.Save,
        /// such as SaveSettings or one of the geometry setters.
        /// </summary>
        public string ExaminerName
        {
            get
            {
                return this.examinerNameProperty.Value;
            }

            set
            {
                this.examinerNameProperty.Value = value;
                Settings.Default.LastExaminerName = value;
            }
        }

        /// <summary>
        /// The source collection is read from the current general configuration when this query is
        /// created, and the names are projected lazily when the result is enumerated.
        /// </summary>
        public IEnumerable<string> ExaminerNames
        {
            get
            {
                return from e in this.generalConfigurationPrincipalHolder.Principal.Examiners select e.Name;
            }
        }

        /// <summary>
        /// Returns the general configuration's own collection rather than a copy of it.
        /// </summary>
        public IEnumerable<Examiner> Examiners
        {
            get
            {
                return this.generalConfigurationPrincipalHolder.Principal.Examiners;
            }
        }

        /// <summary>
        /// Unlike examiner and location, reliability is kept only in memory and is reset to empty
        /// at startup.
        /// </summary>
        public string Reliability
        {
            get
            {
                return this.reliabilityNameProperty.Value;
            }

            set
            {
                this.reliabilityNameProperty.Value = value;
            }
        }

        public IEnumerable<string> ReliabilityNames
        {
            get
            {
                return from e in this.generalConfigurationPrincipalHolder.Principal.Reliabilities select e.Name;
            }
        }

        /// <summary>
        /// Writes the remembered location to user settings without saving, so it relies on a later
        /// Save in the same way as ExaminerName.
        /// </summary>
        public string LocationName
        {
            get
            {
                return this.locationNameProperty.Value;
            }

            set
            {
                this.locationNameProperty.Value = value;
                Settings.Default.LastCompanyLocation = value;
            }
        }

        /// <summary>
        /// Same deferred projection as ExaminerNames, over the general configuration's locations.
        /// </summary>
        public IEnumerable<string> LocationNames
        {
            get
            {
                return from e in this.generalConfigurationPrincipalHolder.Principal.Locations select e.Name;
            }
        }

        /// <summary>
        /// Kept only in memory and is reset to empty at startup.
        /// </summary>
        public string PhysicianName
        {
            get
            {
                return this.physicianNameProperty.Value;
            }

            set
            {
                this.physicianNameProperty.Value = value;
            }
        }

        public IEnumerable<string> PhysicianNames
        {
            get
            {
                return from e in this.generalConfigurationPrincipalHolder.Principal.Physicians select e.Name;
            }
        }

        public TestType TestType
        {
            get
            {
                return this.testType;
            }
        }

        /// <summary>
        /// Either the OtoAccess or the file-system repository, fixed for the lifetime of the
        /// instance by the constructor.
        /// </summary>
        public IPatientRepository<global::ValbeLia.IxtadorCore.Domain.ModelEntities.Patient> Repository
        {
            get
            {
                return this.patientRepository;
            }
        }

        /// <summary>
        /// Each window geometry setter writes the value and saves the settings file immediately, so
        /// setting four values in a row causes four saves. SaveSettings sets all of them with a
        /// single save.
        /// </summary>
        public int TemplateEditorLastTop
        {
            get
            {
                return Settings.Default.TemplateEditorLastTop;
            }

            set
            {
                Settings.Default.TemplateEditorLastTop = value;
                Settings.Default.Save();
            }
        }

        public int TemplateEditorLastLeft
        {
            get
            {
                return Settings.Default.TemplateEditorLastLeft;
            }

            set
            {
                Settings.Default.TemplateEditorLastLeft = value;
                Settings.Default.Save();
            }
        }

        public int TemplateEditorLastHeight
        {
            get
            {
                return Settings.Default.TemplateEditorLastHeight;
            }

            set
            {
                Settings.Default.TemplateEditorLastHeight = value;
                Settings.Default.Save();
            }
        }

        public int TemplateEditorLastWidth
        {
            get
            {
                return Settings.Default.TemplateEditorLastWidth;
            }

            set
            {
                Settings.Default.TemplateEditorLastWidth = value;
                Settings.Default.Save();
            }
        }

        public WindowState TemplateEditorLastWindowState
        {
            get
            {
                return Settings.Default.TemplateEditorLastWindowState;
            }

            set
            {
                Settings.Default.TemplateEditorLastWindowState = value;
                Settings.Default.Save();
            }
        }

        public int ConfigurationLastTop
        {
            get
            {
                return Settings.Default.ConfigurationLastTop;
            }

            set
            {
                Settings.Default.ConfigurationLastTop = value;
                Settings.Default.Save();
            }
        }

        public int ConfigurationLastLeft
        {
            get
            {
                return Settings.Default.ConfigurationLastLeft;
            }

            set
            {
                Settings.Default.ConfigurationLastLeft = value;
                Settings.Default.Save();
            }
        }

        public int ConfigurationLastHeight
        {
            get
            {
                return Settings.Default.ConfigurationLastHeight;
            }

            set
            {
                Settings.Default.ConfigurationLastHeight = value;
                Settings.Default.Save();
            }
        }

        public int ConfigurationLastWidth
        {
            get
            {
                return Settings.Default.ConfigurationLastWidth;
            }

            set
            {
                Settings.Default.ConfigurationLastWidth = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// The getter returns the path of the temporary copy, not the source file. The setter
        /// always goes through UpdateLogo, so assigning the same path again still makes a new
        /// temporary copy.
        /// </summary>
        public string LogoPath
        {
            get { return this.logoPathProperty.Value; }
            set { this.UpdateLogo(value); }
        }

        /// <summary>
        /// The stored logo file, logo.png inside ConfigurationUtil.LogoFilePath. UpdateLogo
        /// overwrites it and removes it.
        /// </summary>
        private static string PermanentLogoPath
        {
            get
            {
                return Path.Combine(ConfigurationUtil.LogoFilePath, "logo.png");
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Writes all window geometry and the last browsed category in one batch and then saves
        /// once. lastBrowsed must not be null because its Moniker is read directly. Note that the
        /// configuration window takes width before height, while the template editor takes height
        /// first.
        /// </summary>
        public void SaveSettings(
            TemplateCategory lastBrowsed, 
            int templateEditorHeight, 
            int templateEditorLeft, 
            int templateEditorTop, 
            int templateEditorWidth,
            WindowState templateEditorState, 
            int configTop, 
            int configLeft, 
            int configWidth, 
            int configHeight)
        {
            Settings.Default.TemplateBrowserLastBrowsedCategory = lastBrowsed.Moniker;
            Settings.Default.TemplateEditorLastHeight = templateEditorHeight;
            Settings.Default.TemplateEditorLastLeft = templateEditorLeft;
            Settings.Default.TemplateEditorLastTop = templateEditorTop;
            Settings.Default.TemplateEditorLastWidth = templateEditorWidth;
            Settings.Default.TemplateEditorLastWindowState = templateEditorState;
            Settings.Default.ConfigurationLastHeight = configHeight;
            Settings.Default.ConfigurationLastLeft = configLeft;
            Settings.Default.ConfigurationLastTop = configTop;
            Settings.Default.ConfigurationLastWidth = configWidth;

            Settings.Default.Save();
        }

        #endregion Public Functions --------------------------------------------------------------------------------

        #region Private Functions

        /// <summary>
        /// Each configuration handler raises this class's notification only when the holder reports
        /// that the principal itself was replaced. It saves the held object on every event, so a
        /// single property change inside the configuration results in one save.
        /// </summary>
        private void OnAudiometryConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PrincipalHolder<IAudiometryConfiguration>.PrincipalPropertyName)
            {
                this.RaisePropertyChangedEvent(AudiometryConfigurationPropertyName);
            }

            this.audiometryConfigurationPrincipalHolder.Principal.Save();
        }

        private void OnTympanometryConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PrincipalHolder<ITympanometryConfiguration>.PrincipalPropertyName)
            {
                this.RaisePropertyChangedEvent(TympanometryConfigurationPropertyName);
            }

            this.tympanometryConfigurationPrincipalHolder.Principal.Save();
        }

        private void OnBrinodor9ConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PrincipalHolder<IBrinodor9Configuration>.PrincipalPropertyName)
            {
                this.RaisePropertyChangedEvent(Brinodor9ConfigurationPropertyName);
            }

            this.brinodor9ConfigurationPrincipalHolder.Principal.Save();
        }

        private void OnCortiConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PrincipalHolder<ICortiConfiguration>.PrincipalPropertyName)
            {
                this.RaisePropertyChangedEvent(CortiConfigurationPropertyName);
            }

            this.cortiConfigurationPrincipalHolder.Principal.Save();
        }

        private void OnGeneralConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PrincipalHolder<IGeneralConfiguration>.PrincipalPropertyName)
            {
                this.RaisePropertyChangedEvent(GeneralConfigurationPropertyName);
            }

            this.generalConfigurationPrincipalHolder.Principal.Save();
        }

        private void OnReportConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PrincipalHolder<IReportConfiguration>.PrincipalPropertyName)
            {
                this.RaisePropertyChangedEvent(ReportConfigurationPropertyName);
            }

            this.reportConfigurationPrincipalHolder.Principal.Save();
        }

        private void OnFlexConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PrincipalHolder<IFlexConfiguration>.PrincipalPropertyName)
            {
                this.RaisePropertyChangedEvent(FlexConfigurationPropertyName);
            }

            this.flexConfigurationPrincipalHolder.Principal.Save();
        }

        private void OnVideoOtoscopeConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(PrincipalHolder<IVideoOtoscopeConfiguration>.PrincipalPropertyName))
            {
                this.RaisePropertyChangedEvent(VideoOtoscopeConfigurationPropertyName);
            }

            this.videoOtoscopeConfigurationPrincipalHolder.Principal.Save();
        }

        /// <summary>
        /// Tries the current collection format first. If that throws, it tries the older ShortText
        /// format and then the older plain string format. An exception from the last attempt
        /// propagates to the caller.
        /// </summary>
        public static PersistentCollectionProperty<ShortText> CreateNameCollection(string path, string propertyName, ShortText initialValue)
        {
            try
            {
                return new PersistentCollectionProperty<ShortText>(path, propertyName, initialValue); 
            }
            catch (Exception)
            {
                try
                {
                    return CreateNameCollectionFromOldStyleShortText(path, propertyName, initialValue);
                }
                catch (Exception)
                {
                    return CreateNameCollectionFromOldStyleString(path, propertyName, initialValue);
                }
            }
        }

        /// <summary>
        /// Reads the old collection before deleting its file so the values survive. It then creates
        /// a fresh collection at the same path with the initial value and re-wraps each old entry.
        /// Empty entries are dropped, and entries that fail to convert are logged and skipped, so
        /// one bad entry does not stop the migration.
        /// </summary>
        private static PersistentCollectionProperty<ShortText> CreateNameCollectionFromOldStyleShortText(string path,
                                                                                                     string propertyName,
                                                                                                     ShortText initialValue)
        {
            var oldCollection = new PersistentCollectionProperty<ShortText>(path, propertyName);
            File.Delete(path);
            var newCollection = new PersistentCollectionProperty<ShortText>(path, propertyName, initialValue);
            foreach (ShortText value in oldCollection.Values)
            {
                try
                {
                    var clone = new ShortText((string)value);
                    if (!clone.IsEmpty())
                    {
                        newCollection.AddValue(clone); 
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("Failed to convert old style Name of '{0}' because {1}.", value, ex));
                }
            }

            return newCollection;
        }

        /// <summary>
        /// Same migration as the ShortText variant, but the old file is read as plain strings. Each
        /// string becomes a ShortText, empty ones are dropped, and failures are logged per entry.
        /// </summary>
        private static PersistentCollectionProperty<ShortText> CreateNameCollectionFromOldStyleString(string path,
                                                                                                     string propertyName,
                                                                                                     ShortText initialValue)
        {
            var oldCollection = new PersistentCollectionProperty<string>(path, propertyName);
            File.Delete(path);
            var newCollection = new PersistentCollectionProperty<ShortText>(path, propertyName, initialValue);
            foreach (string value in oldCollection.Values)
            {
                try
                {
                    var clone = new ShortText(value);
                    if (!clone.IsEmpty())
                    {
                        newCollection.AddValue(clone);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("Failed to convert old style Name of '{0}' because {1}.", value, ex));
                }
            }

            return newCollection;
        }

        /// <summary>
        /// Returns the file name joined onto the repository folder that the constructor creates.
        /// </summary>
        public static string BuildPath(string fileName)
        {
            return Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, fileName);
        }

        #endregion Private Functions -------------------------------------------------------------------------------

        #region Nested type: SingletonHelper

        /// <summary>
        /// Holds the only instance, built when this nested type is first initialized. That happens
        /// no later than the first read of Instance, and the runtime's type initialization runs it
        /// once.
        /// </summary>
        private class SingletonHelper
        {
            internal static readonly Configuration instance = new Configuration();
        }

        #endregion Nested type: SingletonHelper --------------------------------------------------------------------

        #region Helper functions

        /// <summary>
        /// Passes the lambda to TypeUtil to obtain the member name as a string. It is used only by
        /// the static name fields above.
        /// </summary>
        private static string GetPropertyName(Expression<Func<Configuration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        /// <summary>
        /// A null, empty or missing file path clears the logo. The property becomes empty and the
        /// permanent logo.png is deleted after clearing its read-only flag, with failures logged.
        /// In that case the current temporary copy and logoTempFilePath are left as they are, and
        /// ReleaseLogoFile removes that copy. A valid path is copied to a new temporary file and,
        /// unless it already is the permanent file, also onto logo.png.
        /// </summary>
        public void UpdateLogo(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                this.logoPathProperty.Value = string.Empty;
                try
                {
                    if (File.Exists(PermanentLogoPath))
                    {
                        File.SetAttributes(PermanentLogoPath, File.GetAttributes(PermanentLogoPath) & ~FileAttributes.ReadOnly);
                        File.Delete(PermanentLogoPath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("File.Delete on file " + PermanentLogoPath + ", failed with error " +
                                 ex.Message);
                }

                return;
            }

            // The previous temporary copy is remembered so it can be deleted only after the new
            // copies have been made.
            var toDelete = this.logoTempFilePath;
            this.logoTempFilePath = FileUtil.CreateUniqueFileName();

            // The property, and so LogoPath, points at the new unique file before the copy into it
            // takes place.
            this.logoPathProperty.Value = this.logoTempFilePath;

            try
            {
                // Overwrite is allowed because the unique file name may already exist as an empty
                // file, depending on FileUtil.
                File.Copy(filePath, this.logoPathProperty.Value, true);
                // Skipped during startup, when the source is logo.png itself, because copying a
                // file onto itself would throw. The comparison is a plain case-sensitive string
                // match.
                if (!filePath.Equals(PermanentLogoPath))
                {
                    if (File.Exists(PermanentLogoPath))
                    {
                        // The read-only flag is cleared first because File.Copy with overwrite
                        // fails on a read-only destination.
                        File.SetAttributes(PermanentLogoPath, File.GetAttributes(PermanentLogoPath) & ~FileAttributes.ReadOnly);
                    }

                    File.Copy(filePath, PermanentLogoPath, true);
                }

                // Errors while deleting the old temporary copy are ignored, so a file that is
                // still locked, for example by an open report, does not undo the swap.
                if (!string.IsNullOrEmpty(toDelete))
                {
                    try
                    {
                        File.SetAttributes(toDelete, File.GetAttributes(toDelete) & ~FileAttributes.ReadOnly);
                        File.Delete(toDelete);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed copy is only logged, at Info level, and LogoPath keeps the new
                // temporary path.
                Logger.Info(string.Format("Failed to copy logo file {0} because {1}", PermanentLogoPath, ex));
            }
        }

        /// <summary>
        /// The field is cleared before the deletion is attempted, so a later UpdateLogo will not
        /// try to delete the same file again even if this deletion fails. A failed deletion is
        /// logged.
        /// </summary>
        public void ReleaseLogoFile()
        {
            var deleteMe = this.logoTempFilePath;
            this.logoTempFilePath = string.Empty;

            if (!string.IsNullOrEmpty(deleteMe))
            {
                try
                {
                    File.SetAttributes(deleteMe, File.GetAttributes(deleteMe) & ~FileAttributes.ReadOnly);
                    File.Delete(deleteMe);
                }
                catch (Exception ex)
                {
                    Logger.Info("File.Delete failed on file " + deleteMe + " with error: " + ex.Message);
                }
            }
        }
    }
}
