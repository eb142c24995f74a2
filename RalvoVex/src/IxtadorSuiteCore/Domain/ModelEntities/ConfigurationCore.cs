/*
 * Builds and holds the suite's settings: eight configuration objects, each wrapped in a
 * PrincipalHolder, four remembered name lists stored as files under the suite folder, and the
 * patient repository. Each holder's change events go to a handler. When the event names the
 * holder's principal, the handler raises this object's own change notification; it then calls Save
 * on the current principal. Report settings are kept in step with audiometry and tympanometry
 * settings by copying values across, in UpdateReportConfiguration and in the tympanometry handler.
 * The constructor's order matters because that copy reads holders that must already exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Repositories;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	public class ConfigurationCore : NotifyPropertyChanged, IConfiguration {
		/// <summary>
		/// These names are resolved once, through GetPropertyName, from lambda expressions, so they
		/// follow any rename of the property. They are the strings passed to
		/// RaisePropertyChangedEvent and to the name collections.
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
		public static readonly string GeneralConfigurationPropertyName = GetPropertyName(x => x.GeneralConfiguration);
		public static readonly string ReportConfigurationPropertyName = GetPropertyName(x => x.ReportConfiguration);
	    public static readonly string CortiConfigurationPropertyName = GetPropertyName(x => x.CortiConfiguration);
        public static readonly string FlexConfigurationPropertyName = GetPropertyName(x => x.FlexConfiguration);
        public static readonly string VideoOtoscopeConfigurationPropertyName = GetPropertyName(x => x.VideoOtoscopeConfiguration);

        /// <summary>
        /// There is one holder per configuration area. The public properties below read and replace
        /// the current principal through its holder.
        /// </summary>
        private readonly PrincipalHolder<IAudiometryConfiguration> audiometryConfigurationPrincipalHolder;
		private readonly PrincipalHolder<ITympanometryConfiguration> tympanometryConfigurationPrincipalHolder;
		private readonly PrincipalHolder<IBrinodor9Configuration> brinodor9ConfigurationPrincipalHolder;
        private readonly PrincipalHolder<IGeneralConfiguration> generalConfigurationPrincipalHolder;
		private readonly PrincipalHolder<IReportConfiguration> reportConfigurationPrincipalHolder;
	    private readonly PrincipalHolder<ICortiConfiguration> cortiConfigurationPrincipalHolder;
        private readonly PrincipalHolder<IFlexConfiguration> flexConfigurationPrincipalHolder;
        private readonly PrincipalHolder<IVideoOtoscopeConfiguration> videoOtoscopeConfigurationPrincipalHolder;
        /// <summary>
        /// Each name list is backed by its own file. Value is the current choice and Values holds
        /// the remembered entries.
        /// </summary>
        private readonly PersistentCollectionProperty<string> locationNameProperty;
		private readonly PersistentCollectionProperty<string> examinerNameProperty;
		private readonly PersistentCollectionProperty<string> reliabilityNameProperty;
		private readonly PersistentCollectionProperty<string> physicianNameProperty;
		private readonly IPatientRepository<Patient> repository;

		/// <summary>
		/// This field is never reassigned, so TestType always reports PureToneLowFrequency.
		/// </summary>
		private readonly TestType testType = TestType.PureToneLowFrequency;
	    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// These are bare file names, turned into full paths under the suite folder by BuildPath in
		/// the constructor.
		/// </summary>
		private const string ExaminersFileName = "Testers.dat";
		private const string PhysiciansFileName = "Physicians.dat";
        public ConfigurationCore() {
			Logger.Info("command line: " + Environment.CommandLine);
            // The folder is created before the name collections because their files live in it.
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(ConfigurationUtil.IxtadorSuiteRepositoryPath);

			// The names used before, each list kept in its file in the suite folder.
			locationNameProperty = CreateNameCollection(BuildPath(ConfigurationUtil.CompanyLocationsFileName), LocationNamePropertyName);
			reliabilityNameProperty = CreateNameCollection(BuildPath(ConfigurationUtil.ReliabilityFileName), ReliabilityPropertyName);
			examinerNameProperty = CreateNameCollection(BuildPath(ExaminersFileName), ExaminerNamePropertyName);
			physicianNameProperty = CreateNameCollection(BuildPath(PhysiciansFileName), PhysicianNamePropertyName);

			// Each area follows the same pattern: create the configuration, wrap it in a holder,
			// and route both the holder's PrincipalsPropertiesChanged and its PropertyChanged to
			// one handler.
			var audiometryConfiguration = IxtadorSuiteCore.Configuration.Suite.AudiometryConfiguration.CreateAudiometryConfiguration();
			audiometryConfigurationPrincipalHolder = new PrincipalHolder<IAudiometryConfiguration>(audiometryConfiguration);
			audiometryConfigurationPrincipalHolder.PrincipalsPropertiesChanged += OnAudiometryConfigurationPropertyChangedEvent;
			audiometryConfigurationPrincipalHolder.PropertyChanged += OnAudiometryConfigurationPropertyChangedEvent;

		    var cortiConfiguration = IxtadorSuiteCore.Configuration.Suite.CortiConfiguration.CreateCortiConfiguration();
		    cortiConfigurationPrincipalHolder = new PrincipalHolder<ICortiConfiguration>(cortiConfiguration);
		    cortiConfigurationPrincipalHolder.PrincipalsPropertiesChanged += OnCortiConfigurationPropertyChangedEvent;
		    cortiConfigurationPrincipalHolder.PropertyChanged += OnCortiConfigurationPropertyChangedEvent;

		    var flexConfiguration = IxtadorSuiteCore.Configuration.Suite.FlexConfiguration.CreateFlexConfiguration();
		    flexConfigurationPrincipalHolder = new PrincipalHolder<IFlexConfiguration>(flexConfiguration);
		    flexConfigurationPrincipalHolder.PrincipalsPropertiesChanged += OnFlexConfigurationPropertyChangedEvent;
		    flexConfigurationPrincipalHolder.PropertyChanged += OnFlexConfigurationPropertyChangedEvent;

            var generalConfiguration = IxtadorSuiteCore.Configuration.Suite.GeneralConfiguration.CreateGeneralConfiguration();
		    generalConfigurationPrincipalHolder = new PrincipalHolder<IGeneralConfiguration>(generalConfiguration);
		    generalConfigurationPrincipalHolder.PrincipalsPropertiesChanged += OnGeneralConfigurationPropertyChangedEvent;
		    generalConfigurationPrincipalHolder.PropertyChanged += OnGeneralConfigurationPropertyChangedEvent;

		    var brinodor9Configuration = IxtadorSuiteCore.Configuration.Suite.Brinodor9Configuration.CreateBrinodor9Configuration();
		    brinodor9ConfigurationPrincipalHolder = new PrincipalHolder<IBrinodor9Configuration>(brinodor9Configuration);
		    brinodor9ConfigurationPrincipalHolder.PrincipalsPropertiesChanged += OnBrinodor9ConfigurationPropertyChangedEvent;
		    brinodor9ConfigurationPrincipalHolder.PropertyChanged += OnBrinodor9ConfigurationPropertyChangedEvent;

		    var tympanometryConfiguration = IxtadorSuiteCore.Configuration.Suite.TympanometryConfiguration.CreateTympanometryConfiguration();
		    tympanometryConfigurationPrincipalHolder = new PrincipalHolder<ITympanometryConfiguration>(tympanometryConfiguration);
		    tympanometryConfigurationPrincipalHolder.PrincipalsPropertiesChanged += OnTympanometryConfigurationPropertyChangedEvent;
		    tympanometryConfigurationPrincipalHolder.PropertyChanged += OnTympanometryConfigurationPropertyChangedEvent;

            var videoOtoscopeConfiguration = IxtadorSuiteCore.Configuration.Suite.VideoOtoscopeConfiguration.CreateVideoOtoscopeConfiguration();
            videoOtoscopeConfigurationPrincipalHolder = new PrincipalHolder<IVideoOtoscopeConfiguration>(videoOtoscopeConfiguration);
            videoOtoscopeConfigurationPrincipalHolder.PrincipalsPropertiesChanged += OnVideoOtoscopeConfigurationPropertyChangedEvent;
            videoOtoscopeConfigurationPrincipalHolder.PropertyChanged += OnVideoOtoscopeConfigurationPropertyChangedEvent;

			// The report holder is built last. UpdateReportConfiguration reads
			// AudiometryConfiguration and TympanometryConfiguration, so both holders must already
			// be assigned here; an unassigned holder field would still be null and the copy would
			// throw.
			var reportConfiguration = IxtadorSuiteCore.Configuration.Suite.ReportConfiguration.CreateReportConfiguration();
			reportConfigurationPrincipalHolder = new PrincipalHolder<IReportConfiguration>(reportConfiguration);
			UpdateReportConfiguration();

			// These handlers are subscribed only after the initial copy, so filling the report
			// settings during construction does not run the report handler or its Save.
			reportConfigurationPrincipalHolder.PrincipalsPropertiesChanged += OnReportConfigurationPropertyChangedEvent;
			reportConfigurationPrincipalHolder.PropertyChanged += OnReportConfigurationPropertyChangedEvent;
			// A repository failure is logged as a warning and rethrown, so the whole configuration
			// fails to construct.
			try {
				repository = new FileSystemPatientRepository(ConfigurationUtil.PatientRepositoryPath, new CryptoTextReaderWriterFactory(),SuiteObjectFactory.Instance);
			}
			catch (Exception ex) {
			    Logger.Warn($"{ex}");
				throw;
			}
			// This is hooked last, so the overridable OnMyPropertyChanged only sees changes raised
			// after every field is set.
			MyPropertyChanged += OnMyPropertyChanged;
		}

		public ITympanometryConfiguration TympanometryConfiguration {
			get { return tympanometryConfigurationPrincipalHolder.Principal; }
			set { tympanometryConfigurationPrincipalHolder.Principal = value; }
		}

		public IAudiometryConfiguration AudiometryConfiguration {
			get { return audiometryConfigurationPrincipalHolder.Principal; }
			set { audiometryConfigurationPrincipalHolder.Principal = value; }
		}

		public IBrinodor9Configuration Brinodor9Configuration {
			get { return brinodor9ConfigurationPrincipalHolder.Principal; }
			set { brinodor9ConfigurationPrincipalHolder.Principal = value; }
		}

		public ICortiConfiguration CortiConfiguration
		{
		    get { return cortiConfigurationPrincipalHolder.Principal; }
		    set { cortiConfigurationPrincipalHolder.Principal = value; }
		}

		public IGeneralConfiguration GeneralConfiguration {
			get { return generalConfigurationPrincipalHolder.Principal; }
			set { generalConfigurationPrincipalHolder.Principal = value; }
		}

		public IReportConfiguration ReportConfiguration {
			get { return reportConfigurationPrincipalHolder.Principal; }
			set { reportConfigurationPrincipalHolder.Principal = value; }
		}

		public IFlexConfiguration FlexConfiguration
		{
		    get { return flexConfigurationPrincipalHolder.Principal; }
		    set { flexConfigurationPrincipalHolder.Principal = value; }
		}

		public IVideoOtoscopeConfiguration VideoOtoscopeConfiguration
		{
            get { return videoOtoscopeConfigurationPrincipalHolder.Principal; }
            set { videoOtoscopeConfigurationPrincipalHolder.Principal = value; }
		}

		public string ExaminerName {
			get { return examinerNameProperty.Value; }
			set {
				// Null or empty input is ignored and the current examiner is left unchanged. The
				// other name setters pass any value straight through.
				if (string.IsNullOrEmpty(value)) {
					return;
				}
				examinerNameProperty.Value = value;
			}
		}

		public IEnumerable<string> ExaminerNames => examinerNameProperty.Values;

		/// <summary>
		/// This list is read from the general configuration, not from the examiner name list above.
		/// </summary>
		public IEnumerable<Examiner> Examiners => generalConfigurationPrincipalHolder.Principal.Examiners;

		public string Reliability {
			get { return reliabilityNameProperty.Value; }
			set { reliabilityNameProperty.Value = value; }
		}

		public IEnumerable<string> ReliabilityNames => reliabilityNameProperty.Values;

		public string LocationName {
			get { return locationNameProperty.Value; }
			set { locationNameProperty.Value = value; }
		}

		public IEnumerable<string> LocationNames => locationNameProperty.Values;

		public string PhysicianName {
			get { return physicianNameProperty.Value; }
			set { physicianNameProperty.Value = value; }
		}

		public IEnumerable<string> PhysicianNames => physicianNameProperty.Values;

		public TestType TestType => testType;


		public IPatientRepository<Patient> Repository => repository;

		/// <summary>
		/// Both holder events arrive here. Only a replaced principal raises
		/// AudiometryConfigurationPropertyName, but every event refreshes the report copy and saves
		/// the audiometry settings.
		/// </summary>
		private void OnAudiometryConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == PrincipalHolder<IAudiometryConfiguration>.PrincipalPropertyName)
				RaisePropertyChangedEvent(AudiometryConfigurationPropertyName);

            UpdateReportConfiguration();

			audiometryConfigurationPrincipalHolder.Principal.Save();
		}

		/// <summary>
		/// Every event copies the two tympanometry values the report uses, the same pair
		/// UpdateReportConfiguration copies, and then saves the tympanometry settings.
		/// </summary>
		private void OnTympanometryConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == PrincipalHolder<ITympanometryConfiguration>.PrincipalPropertyName)
				RaisePropertyChangedEvent(TympanometryConfigurationPropertyName);

			ReportConfiguration.DisplayNormativeCurves = TympanometryConfiguration.DisplayNormativeCurves;
			ReportConfiguration.AllegroReflexPolarityOption = TympanometryConfiguration.ReflexPolarityOption;

			tympanometryConfigurationPrincipalHolder.Principal.Save();
		}

		/// <summary>
		/// This handler has the same shape as the audiometry handler but copies nothing into the
		/// report.
		/// </summary>
		private void OnBrinodor9ConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == PrincipalHolder<IBrinodor9Configuration>.PrincipalPropertyName)
				RaisePropertyChangedEvent(Brinodor9ConfigurationPropertyName);

			brinodor9ConfigurationPrincipalHolder.Principal.Save();
		}

		private void OnCortiConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
		    if (e.PropertyName == PrincipalHolder<ICortiConfiguration>.PrincipalPropertyName)
		        RaisePropertyChangedEvent(CortiConfigurationPropertyName);

		    cortiConfigurationPrincipalHolder.Principal.Save();
		}

		private void OnGeneralConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == PrincipalHolder<IGeneralConfiguration>.PrincipalPropertyName)
				RaisePropertyChangedEvent(GeneralConfigurationPropertyName);

            generalConfigurationPrincipalHolder.Principal.Save();
		}

		/// <summary>
		/// When the report principal is replaced, the audiometry and tympanometry values are copied
		/// into it before listeners are told. Listeners therefore see a report that is already in
		/// step.
		/// </summary>
		private void OnReportConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == PrincipalHolder<IReportConfiguration>.PrincipalPropertyName) {
                UpdateReportConfiguration();
			    RaisePropertyChangedEvent(ReportConfigurationPropertyName);
			}

			reportConfigurationPrincipalHolder.Principal.Save();
		}

	    private void OnFlexConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == PrincipalHolder<IFlexConfiguration>.PrincipalPropertyName)
				RaisePropertyChangedEvent(FlexConfigurationPropertyName);

			flexConfigurationPrincipalHolder.Principal.Save();
		}

	    /// <summary>
	    /// Unlike the other handlers, this one raises VideoOtoscopeConfigurationPropertyName for
	    /// every event, not only when the principal is replaced.
	    /// </summary>
	    private void OnVideoOtoscopeConfigurationPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
	    {
            RaisePropertyChangedEvent(VideoOtoscopeConfigurationPropertyName);
            videoOtoscopeConfigurationPrincipalHolder.Principal.Save();
	    }

        /// <summary>
        /// The ShortText is cast to string and removed from the matching list. The three removers
        /// below follow the same pattern.
        /// </summary>
        public void RemoveExaminer(ShortText name) {
			examinerNameProperty.RemoveValue((string)name);
		}

		public void RemoveReliability(ShortText name) {
			reliabilityNameProperty.RemoveValue((string)name);
		}

		public void RemoveLocationName(ShortText name) {
			locationNameProperty.RemoveValue((string)name);
		}

		public void RemovePhysicianName(ShortText name) {
			physicianNameProperty.RemoveValue((string)name);
		}

		/// <summary>
		/// Relative names are placed under the suite folder. For example, "x.xml" becomes
		/// "&lt;IxtadorSuiteRepositoryPath&gt;\x.xml". A rooted fileName is returned unchanged by
		/// Path.Combine.
		/// </summary>
		public static string BuildPath(string fileName) {
			return Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, fileName);
		}

		/// <summary>
		/// Opens a list of names kept as strings. A list of short texts in the file, as an earlier
		/// suite kept it (CaldeLin migrates it), becomes a list of strings holding the same names.
		/// </summary>
		public static PersistentCollectionProperty<string> CreateNameCollection(string path, string propertyName) {
			// This stays null unless the file holds an older set of ShortText values.
			HashSet<ShortText> shortTexts = null;
			try {
				// If the file is missing or holds strings, OpenRead or ReadObject throws. The
				// catch below swallows that exception and the file is left in place.
				using (FileStream stream = File.OpenRead(path))
					shortTexts = (HashSet<ShortText>)new DataContractSerializer(typeof(HashSet<ShortText>)).ReadObject(stream);
				// This line is reached only after a successful read. The old file is deleted
				// before the collection below is created at that path, and the names are then
				// added back.
				File.Delete(path);
			}
			catch (Exception) {
				// No file, or a list of strings.
			}
			var names = new PersistentCollectionProperty<string>(path, propertyName);
			// Example: a file holding two ShortText names is read and deleted, and both names are
			// added to the new collection. With nothing migrated, the loop runs over an empty set
			// and adds nothing.
			foreach (ShortText name in shortTexts ?? new HashSet<ShortText>())
				names.AddValue(name);
			return names;
		}

		/// <summary>
		/// Copies both the default and the current hearing-loss boundaries, speech-banana edges and
		/// phoneme points from audiometry into the report configuration. It also copies two
		/// tympanometry display options. Both holders must exist before this runs.
		/// </summary>
		private void UpdateReportConfiguration()
		{
			var reportConfiguration = ReportConfiguration;
			var audiometryConfiguration = AudiometryConfiguration;

			reportConfiguration.AreGraphsFullyConnected = audiometryConfiguration.AreGraphsFullyConnected;
			reportConfiguration.DefaultHearingLossBoundaries = audiometryConfiguration.DefaultHearingLossBoundaries;
			reportConfiguration.DefaultSpeechBananaTopEdgePoints = audiometryConfiguration.DefaultSpeechBananaTopEdgePoints;
			reportConfiguration.DefaultSpeechBananaBottomEdgePoints = audiometryConfiguration.DefaultSpeechBananaBottomEdgePoints;
			reportConfiguration.DefaultPhonemePoints = audiometryConfiguration.DefaultPhonemePoints;

			reportConfiguration.HearingLossBoundaries = audiometryConfiguration.HearingLossBoundaries;
			reportConfiguration.SpeechBananaTopEdgePoints = audiometryConfiguration.SpeechBananaTopEdgePoints;
			reportConfiguration.SpeechBananaBottomEdgePoints = audiometryConfiguration.SpeechBananaBottomEdgePoints;
			reportConfiguration.PhonemePoints = audiometryConfiguration.PhonemePoints;

			reportConfiguration.DisplayNormativeCurves = TympanometryConfiguration.DisplayNormativeCurves;
			reportConfiguration.AllegroReflexPolarityOption =TympanometryConfiguration.ReflexPolarityOption;
    	}

        /// <summary>
        /// This is an empty hook for subclasses. It runs through MyPropertyChanged, which the
        /// constructor subscribes as its last step.
        /// </summary>
        protected virtual void OnMyPropertyChanged(string propertyName) { }
        /// <summary>
        /// Used by the static name fields. The lambda's body names the property, and TypeUtil
        /// extracts that name.
        /// </summary>
        private static string GetPropertyName(Expression<Func<ConfigurationCore, object>> propertyExpression) { return TypeUtil.GetPropertyName<ConfigurationCore>(propertyExpression); }
    }
}
