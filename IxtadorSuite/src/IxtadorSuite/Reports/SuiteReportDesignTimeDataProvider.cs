/*
 * Supplies fixed placeholder data so that suite report layouts can be drawn without a real patient
 * or recorded session. The constructor wraps an optional configuration in a nested design-time
 * configuration and builds a report data provider whose page markers are the letters X and Y. It
 * then creates a placeholder patient and fills a single session with one example test of several
 * kinds. It subscribes to the facility and application configuration singletons, so bound views
 * hear about facility changes and the report configuration is swapped when settings change. The
 * nested classes stand in for the configuration and audiometry setup interfaces, mostly through
 * plain settable or empty properties.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Printing;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using static ValbeLia.IxtadorOAEScreener.Protocol;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using TestType = ValbeLia.GaldaLin.Domain.Model.TestType;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

#endregion

namespace ValbeLia.IxtadorSuite.Reports
{
    /// <summary>
    /// Inherits RaisePropertyChangedEvent from NotifyPropertyChanged, which the facility handler
    /// uses to notify bindings, and exposes everything consumers need through ISuiteDataProvider.
    /// </summary>
    public class SuiteReportDesignTimeDataProvider : NotifyPropertyChanged, ISuiteDataProvider
    {
        /// <summary>
        /// Always a SuiteReportDesignTimeConfiguration, even when null was passed in; in that case
        /// its properties keep their defaults and its ReportConfiguration is null.
        /// </summary>
        private readonly IConfiguration configuration;
        private Session session;
        private readonly ReportDataProvider reportDataProvider;
        /// <summary>
        /// Both timestamps are captured once per instance, so every test shares the same creation
        /// time. For an instance built at 10:00 on some day, each instrument calibration date shows
        /// 10:00 on the day before.
        /// </summary>
        private readonly DateTime TestCreationDate = DateTime.Now;
        private readonly DateTime LastInstrumentCalibrationDate = DateTime.Now.AddDays(-1);

        /// <summary>
        /// Passing null means the wrapper copies nothing and subscribes to nothing, so the report
        /// data provider starts with a null ReportConfiguration.
        /// </summary>
        public SuiteReportDesignTimeDataProvider() : this(null)
        {
        }

        public SuiteReportDesignTimeDataProvider(IConfiguration defaultConfiguration)
        {
            // Must run before the report data provider is built, because that provider takes the
            // wrapper's ReportConfiguration at this point.
            configuration = new SuiteReportDesignTimeConfiguration(defaultConfiguration);

            // Page and TotalPages are literal strings, so the report shows "X" and "Y" where page
            // numbers would appear.
            reportDataProvider = new ReportDataProvider
            {
                ReportConfiguration = configuration.ReportConfiguration,
                Page = "X",
                TotalPages = "Y",
                ReportGenerationTime = DateTime.Now
            };

            AudiometrySetup = new SuiteReportDesignTimeAudiometrySetup();
            
            IsDesignTime = true;
            Patient = new Patient
            {
                Birthdate = new DateTime(1962, 4, 24),
                FirstName = new ShortText("<First Name>"),
                LastName = new ShortText("<Last Name>"),
                Gender = Gender.Male,
                Identifier = new ShortText("123456789abcdef")
            };

            // Must come before the Add calls below, since each of them calls session.Add and would
            // fail on a null session.
            InitializeSession();

            AddSessionSoundAudiometry();
            AddSessionDiagnosticTympanometry();
            AddSessionWideBandTympanometry();
            AddSessionMultiHzTympanometry();
            AddSessionOaeTest();
            AddSessionOtoscopy();
            AddSessionAudiometryClassification();
            AddNoiseMonitoring();

            // Handlers for these singleton events are defined further down; the facility event
            // only raises a change notification, while the configuration event replaces the report
            // data provider's configuration.
            FacilityUtil.Instance.FacilityUpdated += Instance_FacilityUpdated;
            Configuration.Instance.PropertyChanged += ConfigurationOnPropertyChanged;
        }

        /// <summary>
        /// Builds the session with a fixed creation time and four user-defined fields that reuse
        /// the keys and monikers of Label1 to Label4. Each field gets placeholder text and true as
        /// its final argument.
        /// </summary>
        private void InitializeSession()
        {
            session = new Session
            {
                CreationDate = new DateTime(2013, 6, 25, 1, 26, 25),
                UserDefinedFields = new List<UserDefinedFieldData>
                {
                    new UserDefinedFieldData(UserDefinedFields.Label1.Key,
                                             UserDefinedFields.Label1.Moniker,
                                             "<Field1 Data>",
                                             true),
                    new UserDefinedFieldData(UserDefinedFields.Label2.Key,
                                             UserDefinedFields.Label2.Moniker,
                                             "<Field2 Data>",
                                             true),
                    new UserDefinedFieldData(UserDefinedFields.Label3.Key,
                                             UserDefinedFields.Label3.Moniker,
                                             "<Field3 Data>",
                                             true),
                    new UserDefinedFieldData(UserDefinedFields.Label4.Key,
                                             UserDefinedFields.Label4.Moniker,
                                             "<Field4 Data>",
                                             true)
                }
            };
        }

        private void AddSessionSoundAudiometry()
        {
            // SII is set to zero and PureToneAverage is left null, so the audiometry section shows
            // no computed average.
            var soundAudiometry = new SoundAudiometry(TestType.DefaultValue)
            {
                ExaminerName = new ShortText("<Aud Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                CreationDate = TestCreationDate,
                FacilityName = new ShortText("<Aud Facility Name>"),
                Reliability = new ShortText("<Aud Reliability>"),
                InstrumentSerialNumber = new ShortText("A123456789abcdef"),
                InstrumentCalibrationDate = LastInstrumentCalibrationDate,
                InstrumentDescription = new ShortText("<Aud Instrument Description>"),
                Ear = Ear.Right,
                SII = 0,
                PhysicianName = new ShortText("<Aud Physician Name>"),
                PureToneAverage = null
            };

            session.Add(soundAudiometry);
        }

        private void AddSessionDiagnosticTympanometry()
        {
            // Admittance status B is a placeholder classification; the other tympanometry tests
            // below reuse the same "Imp" placeholder strings but set no admittance status.
            var dti = new DiagnosticTympanometry
            {
                ExaminerName = new ShortText("<Imp Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                AdmittanceStatus = AdmittanceStatus.B,
                CreationDate = TestCreationDate,
                FacilityName = new ShortText("<Imp Facility Name>"),
                Reliability = new ShortText("<Imp Reliability>"),
                InstrumentSerialNumber = new ShortText("A123456789abcdef"),
                InstrumentCalibrationDate = LastInstrumentCalibrationDate,
                InstrumentDescription = new ShortText("<Imp Instrument Description>"),
                Ear = Ear.Right,
                PhysicianName = new ShortText("<Imp Physician Name>"),
            };

            session.Add(dti);
        }

        private void AddSessionWideBandTympanometry()
        {
            // Same placeholder text and dates as the diagnostic tympanometry test, only the test
            // type differs.
            var wbi = new WideBandTympanometry
            {
                ExaminerName = new ShortText("<Imp Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                CreationDate = TestCreationDate,
                FacilityName = new ShortText("<Imp Facility Name>"),
                Reliability = new ShortText("<Imp Reliability>"),
                InstrumentSerialNumber = new ShortText("A123456789abcdef"),
                InstrumentCalibrationDate = LastInstrumentCalibrationDate,
                InstrumentDescription = new ShortText("<Imp Instrument Description>"),
                Ear = Ear.Right,
                PhysicianName = new ShortText("<Imp Physician Name>"),
            };

            session.Add(wbi);
        }

        private void AddSessionMultiHzTympanometry()
        {
            // Same placeholder text and dates as the other tympanometry tests.
            var mhz = new MultiHzTympanometry
            {
                ExaminerName = new ShortText("<Imp Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                CreationDate = TestCreationDate,
                FacilityName = new ShortText("<Imp Facility Name>"),
                Reliability = new ShortText("<Imp Reliability>"),
                InstrumentSerialNumber = new ShortText("A123456789abcdef"),
                InstrumentCalibrationDate = LastInstrumentCalibrationDate,
                InstrumentDescription = new ShortText("<Imp Instrument Description>"),
                Ear = Ear.Right,
                PhysicianName = new ShortText("<Imp Physician Name>"),
            };

            session.Add(mhz);
        }

        private void AddSessionOaeTest()
        {
            // The DP15_12 raw protocol string feeds both Protocol and the generated data rows, so
            // the rows carry exactly the frequency labels of that protocol. No calibration date or
            // reliability is set here, unlike the audiometry and tympanometry tests.
            var test = new DpTest
            {
                Ear = Ear.Right,
                ExaminerName = new ShortText("<OAE Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                CreationDate = TestCreationDate,
                FacilityName = new ShortText("<OAE Facility Name>"),
                InstrumentSerialNumber = new ShortText("A123456789"),
                InstrumentDescription = new ShortText("<OAE Instrument Description>"),
                Protocol = IxtadorOAEScreener.Protocol.DP15_12.RawData,
                TestType = IxtadorOAEScreener.Model.TestType.DP.Value,
                TestDataList = CreateDefaultOaeDataList(IxtadorOAEScreener.Protocol.DP15_12.RawData),
                PhysicianName = new ShortText("<OAE Physician Name>"),
                Marked = true
            };

            session.Add(test);
        }

        private void AddSessionOtoscopy()
        {
            // Carries only identity and examiner placeholders; no calibration date or reliability
            // is set.
            var test = new Otoscopy
            {
                Ear = Ear.Right,
                ExaminerName = new ShortText("<Otoscopy Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                CreationDate = TestCreationDate,
                FacilityName = new ShortText("<Otoscopy Facility Name>"),
                InstrumentSerialNumber = new ShortText("A123456789"),
                InstrumentDescription = new ShortText("<Otoscopy Instrument Description>"),
                PhysicianName = new ShortText("<Otoscopy Physician Name>"),
            };

            session.Add(test);
        }

        private void AddNoiseMonitoring()
        {
            // Added with default values only, so its report section renders from an empty
            // measurement object.
            var noiseMonitoring = new NoiseMonitoring();

            session.Add(noiseMonitoring);
        }

        private void AddSessionAudiometryClassification()
        {
            // Every list starts empty and every Amtas object is default-constructed, so report
            // sections bound to them get objects rather than nulls.
            var amClassTest = new AudiometryClassification
            {
                AmclassAudiogramClassifications = new List<AmclassAudiogramClassification>(),
                AmtasPTAs = new List<AmtasPTA>(),
                AmtasQcPrediction = new AmtasQcPrediction(),
                AmtasQcIndicators = new AmtasQcIndicators(),
                AmtasQcSummary = new AmtasQcSummary(),
                AmtasScreening = new AmtasScreening()
            };

            session.Add(amClassTest);
        }

        /// <summary>
        /// Runs on any property change of Configuration.Instance, whatever the property name. It
        /// re-reads the report configuration from MainOffice and assigns it only when Equals
        /// reports a difference, so unchanged settings leave the provider as it was. It updates the
        /// report data provider only; the ReportConfiguration property of this class reads the
        /// wrapper configuration instead.
        /// </summary>
        private void ConfigurationOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var rc = MainOffice.Instance.GetReportConfiguration();
           
            if (!Equals(ReportDataProvider.ReportConfiguration, rc))
            {
                ReportDataProvider.ReportConfiguration = rc;
            }
        }

        #region ISuiteDataProvider Members

        public IConfiguration Config
        {
            get { return configuration; }
        }

        /// <summary>
        /// Reads through the wrapper on every call, so it reflects replacements made by the
        /// wrapper's own change handler.
        /// </summary>
        public IReportConfiguration ReportConfiguration
        {
            get { return configuration.ReportConfiguration; }
        }

        public Patient Patient { get; set; }

        public PrincipalHolder<Session> SessionHolder { get; set; }
        public Session Session
        {
            get { return session; }
        }

        /// <summary>
        /// Returns the AudiometrySetup object itself, so assigning a new AudiometrySetup also
        /// changes what ReportSetup returns.
        /// </summary>
        public IReportSetup ReportSetup
        {
            get { return AudiometrySetup; }
        }

        public IAudiometryReportSetup AudiometrySetup { get; set; }

        /// <summary>
        /// Queried from the singleton on every get, so raising the "Facility" notification makes
        /// bindings pick up the current facility.
        /// </summary>
        public Facility Facility
        {
            get { return FacilityUtil.Instance.GetFacility(); }
        }

        public IReportDataProvider ReportDataProvider
        {
            get { return reportDataProvider; }
        }

        public bool IsDesignTime { get; set; }

        #endregion

        /// <summary>
        /// Produces one TestData row per frequency label that the lookup returns for the protocol.
        /// Emission, SNR and NF are NaN and the result is NoResult. The Select is deferred, so the
        /// rows are built when the sequence is enumerated.
        /// </summary>
        private IEnumerable<TestData> CreateDefaultOaeDataList(string selectedProtocol)
        {
            return ProtocolFrequencyLabelsMapper.Lookup(selectedProtocol)
                .Select(f => new TestData
                {
                    FrequencyLabel = f,
                    Emission = double.NaN,
                    Result = Result.NoResult,
                    SNR = double.NaN,
                    NF = double.NaN,
                });
        }

        private void Instance_FacilityUpdated()
        {
            // The name passed must match the Facility property for bindings to re-read it.
            RaisePropertyChangedEvent("Facility");
        }

        /// <summary>
        /// Copies references from a source configuration once at construction. Only the
        /// ReportConfiguration reference is kept in step afterwards, and CortiConfiguration and
        /// FlexConfiguration are never copied.
        /// </summary>
        public class SuiteReportDesignTimeConfiguration : IConfiguration
        {
            public SuiteReportDesignTimeConfiguration()
            { }

            public SuiteReportDesignTimeConfiguration(IConfiguration defaultConfiguration)
            {
                // With no source, the constructor returns before subscribing, leaving every
                // property at its default.
                if (defaultConfiguration == null)
                {
                    return;
                }
               
                // Subscribes before copying, so the wrapper follows later report configuration
                // replacements in the source.
                defaultConfiguration.PropertyChanged += ReportConfiguration_PropertyChanged;

                AudiometryConfiguration = defaultConfiguration.AudiometryConfiguration;
                TympanometryConfiguration = defaultConfiguration.TympanometryConfiguration;
                Brinodor9Configuration = defaultConfiguration.Brinodor9Configuration;
                GeneralConfiguration = defaultConfiguration.GeneralConfiguration;
                ReportConfiguration = defaultConfiguration.ReportConfiguration;
                // These four lines read through defaultConfiguration.ReportConfiguration, so a
                // source passed in must have a non-null report configuration. The copied font
                // values are not refreshed by the change handler below.
                ReportFont = defaultConfiguration.ReportConfiguration.ReportFont;
                ReportFontSize = defaultConfiguration.ReportConfiguration.ReportFontSize;
                ReportHeaderFont = defaultConfiguration.ReportConfiguration.ReportHeaderFont;
                ReportHeaderFontSize = defaultConfiguration.ReportConfiguration.ReportHeaderFontSize;
            }

            private void ReportConfiguration_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Ignores every change except a replacement of ReportConfiguration on the source.
                if (e.PropertyName != "ReportConfiguration") {
                    return;
                }

                // Takes the new value from the sender instead of the captured source; a sender
                // that is not an IConfiguration is ignored.
                IConfiguration gc = sender as IConfiguration;
                if (gc == null)
                {
                    return;
                }
                ReportConfiguration = gc.ReportConfiguration;

                // Copying the delegate to a local before the null check keeps the invocation valid
                // even if the last handler unsubscribes between the check and the call.
                var propertyChanged = this.PropertyChanged;
                if (propertyChanged != null)
                {
                    // Re-raises the change under this wrapper's own property name, so listeners
                    // bound to the wrapper see ReportConfiguration change.
                    propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(SuiteReportDesignTimeDataProvider.SuiteReportDesignTimeConfiguration.ReportConfigurationPropertyName));
                }
            }

            public IAudiometryConfiguration AudiometryConfiguration { get; set; }
            public ITympanometryConfiguration TympanometryConfiguration { get; set; }
            public IReportConfiguration ReportConfiguration { get; set; }
            public IBrinodor9Configuration Brinodor9Configuration { get; set; }
            public ICortiConfiguration CortiConfiguration { get; set; }
            public IFlexConfiguration FlexConfiguration { set; get; }
            public IGeneralConfiguration GeneralConfiguration { get; set; }

            /// <summary>
            /// Obtained from TypeUtil using an expression that selects ReportConfiguration, and
            /// raised as the changed property name by the handler above.
            /// </summary>
            public static readonly string ReportConfigurationPropertyName = TypeUtil.GetPropertyName<SuiteReportDesignTimeConfiguration>(x => x.ReportConfiguration);
            

            public ShortText TympanometerSerialNumber { get; set; }
            /// <summary>
            /// No private setter in this class is ever called, so these lists, LogoAlignment,
            /// TestType and Repository stay at their default values for consumers.
            /// </summary>
            public IEnumerable<ShortText> TympanometerSerialNumbers { get; private set; }

            public PaperSize PaperSize { get; set; }
            public HorizontalAlignment LogoAlignment
            {
                get;
                private set;
            }

            #region RaisePropertyChanged Events

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            #endregion

            public string ExaminerName { get; set; }
            public IEnumerable<string> ExaminerNames { get; private set; }

            public string Reliability { get; set; }
            public IEnumerable<string> ReliabilityNames { get; private set; }

            public string LocationName { get; set; }
            public IEnumerable<string> LocationNames { get; private set; }

            public string PhysicianName { get; set; }
            public IEnumerable<string> PhysicianNames { get; private set; }
            public TestType TestType { get; private set; }

            public IPatientRepository<Patient> Repository { get; private set; }

            public IEnumerable<Examiner> Examiners
            {
                // Reads GeneralConfiguration directly, which is null when no source configuration
                // was given, so this getter then throws a NullReferenceException.
                get { return GeneralConfiguration.Examiners; }
            }

            public bool DisplayNormativeCurves { set; get; }

            #region ReportConfiguration

            public double ReportFontSize { set; get; }

            public string ReportFont { set; get; }

            public bool ReportBold { set; get; }

            public bool ReportItalic { set; get; }

            public bool ReportUnderlined { set; get; }

            public string ReportHeaderFont { set; get; }

            public double ReportHeaderFontSize { set; get; }

            public HorizontalAlignment ReportHorizontalAlignment { set; get; }

            public bool ReportHeaderBold { set; get; }

            public bool ReportHeaderItalic { set; get; }

            public bool ReportHeaderUnderlined { set; get; }

            #endregion

            public string IxtadorSuiteRepositoryPath { set; get; }

            public HorizontalAlignment ReportHeaderHorizontalAlignment { set; get; }

            /// <summary>
            /// Does nothing; the design-time configuration never stores a logo.
            /// </summary>
            public void SaveLogo(string logoPath)
            { }
        }

        /// <summary>
        /// None of the private setters is called, so every property keeps its default: null
        /// strings, false flags and default paper size and alignment.
        /// </summary>
        public class SuiteReportDesignTimeAudiometrySetup : IAudiometryReportSetup
        {
            public PaperSize PaperSize { get; private set; }
            public string CompanyInformation { get; private set; }
            public string LogoPath { get; private set; }
            public HorizontalAlignment LogoAlignment { get; private set; }
            public bool DisplayFacilityInformation { get; private set; }
            public bool DisplayNormativeCurves { get; private set; }
            public bool IsGraphsFullyConnected { get; private set; }
        }
    }
}
