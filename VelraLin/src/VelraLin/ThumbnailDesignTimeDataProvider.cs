/*
 * Supplies a reporting engine with fixed sample data, so a template can be rendered without a real
 * patient. The constructor builds every sample object at once: page placeholders and report
 * settings, a patient, a session holding one DP OAE test, and a facility. The properties then hand
 * out these objects. The configuration passed in is kept by reference, and ReportConfiguration
 * reads through it on each access. CreateDefaultOaeDataList is static and turns a protocol's
 * frequency labels into rows with no measured values.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Domain;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOAEScreener.Model;
using static ValbeLia.IxtadorOAEScreener.Protocol;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;
using System;
using ValbeLia.GaldaLin.Domain.Model;

namespace VelraLin
{
    /// <summary>
    /// Supplies fixed sample patient, session, facility and OAE test data, so every template
    /// renders with the same placeholder content.
    /// </summary>
    public class ThumbnailDesignTimeDataProvider : NotifyPropertyChanged, IDataProvider
    {
        /// <summary>
        /// All sample objects are created here, so two providers built from one configuration hold
        /// separate patients and sessions but share that configuration.
        /// </summary>
        public ThumbnailDesignTimeDataProvider(IConfiguration defaultConfiguration)
        {
            // Marks the data as sample content. The setter is public, so a caller can still change
            // it.
            IsDesignTime = true;
            
            // Stored as the given reference, not a copy, so changes made through Config reach
            // every holder of the same configuration instance.
            configuration = defaultConfiguration;
            // "X" and "Y" stand in for page numbers. The generation time is the moment this
            // provider was built.
            reportDataProvider = new ReportDataProvider
            {
                Page = "X",
                TotalPages = "Y",
                ReportGenerationTime = System.DateTime.Now,
                ReportConfiguration = defaultConfiguration.ReportConfiguration
            };
            
            // Fixed values, so every thumbnail shows the same sample patient.
            patient = new Patient
            {
                Birthdate = new System.DateTime(1962, 4, 24),
                FirstName = new ShortText("<First Name>"),
                LastName = new ShortText("<Last Name>"),
                Gender = Gender.Male,
                Identifier = new ShortText("123456789abcdef")
            };

            // The session date matches the test creation dates below, so the rendered sample stays
            // consistent.
            session = new Session
            {
                CreationDate = new System.DateTime(2013, 06, 25, 1, 26, 25)
            };

            var testAudiometry = new SoundAudiometry(ValbeLia.IxtadorCore.Framework.Enumeration<ValbeLia.GaldaLin.Domain.Model.TestType>.DefaultValue)
            {
                ExaminerName = new ShortText("<Aud Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                CreationDate = new System.DateTime(2013, 06, 25, 1, 26, 25),
                FacilityName = new ShortText("<Aud Facility Name>"),
                Reliability = new ShortText("<Aud Reliability>"),
                PhysicianName = new ShortText("<Physician Name>"),
                InstrumentSerialNumber = new ShortText("A123456789abcdef"),
                InstrumentCalibrationDate = new System.DateTime(2012, 5, 14, 14, 23, 15),
                InstrumentDescription = new ShortText("<Aud Instrument Description>"),
                Ear = Ear.Right
            };

            // Plain strings are used here, unlike the ShortText wrappers on the patient and tests.
            facility = new Facility
            {
                Name = "Design Time Facility",
                Address1 = "1234 Design Time Rd",
                Address2 = "Suite A",
                City = "Sample City",
                State = "MN",
                Zip = "00000",
                Country = "USA",
                Fax = "555-123-4567",
                Phone = "555-765-4321",
                Url = "http://www.designtime.example",
                Email = "email@designtime.example"
            };

            // Uses the DP15_12 protocol. Its data list holds the protocol's frequency labels with
            // NaN measurements and NoResult, so the sample carries labels but no measured values.
            var testOAEScreener = new DpTest
            {
                ExaminerName = new ShortText("<OAE Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                CreationDate = new System.DateTime(2013, 06, 25, 1, 26, 25),
                FacilityName = new ShortText("<OAE Facility Name>"),
                InstrumentSerialNumber = new ShortText("A123456789"),
                InstrumentDescription = new ShortText("<OAE Instrument Description>"),
                Protocol = ValbeLia.IxtadorOAEScreener.Protocol.DP15_12.RawData,
                TestType = ValbeLia.IxtadorOAEScreener.Model.TestType.DP.Value,
                TestDataList = CreateDefaultOaeDataList(ValbeLia.IxtadorOAEScreener.Protocol.DP15_12.RawData),
                PhysicianName = new ShortText("<OAE Physician Name>"),
                Marked = true
            };

            // The DP test must be added after the session is created above; Session then returns
            // it with its data rows.
            session.Add(testOAEScreener);
        }

        /// <summary>
        /// Returns the shared configuration itself, which lets a caller adjust settings such as the
        /// logo path after construction.
        /// </summary>
        public IConfiguration Config
        {
            get
            {
                return configuration;
            }
        }

        /// <summary>
        /// Read from the configuration on every access, so it reflects later changes made through
        /// Config.
        /// </summary>
        public IReportConfiguration ReportConfiguration
        {
            get
            {
                return configuration.ReportConfiguration;
            }
        }

        /// <summary>
        /// A caller may replace the sample patient; Patient then returns the new value.
        /// </summary>
        public Patient Patient
        {
            get
            {
                return patient;
            }
            set
            {
                patient = value;
            }
        }

        public PrincipalHolder<Session> SessionHolder { get; set; }

        /// <summary>
        /// Read-only, so a caller cannot swap this session for another, but it can still change the
        /// session's contents.
        /// </summary>
        public Session Session
        {
            get
            {
                return session;
            }
        }

        /// <summary>
        /// Through the interface, the report setup is answered by AudiometrySetup.
        /// </summary>
        IReportSetup IDataProvider.ReportSetup
        {
            get { return AudiometrySetup; }
        }

        /// <summary>
        /// Only this class can assign it, because the setter is private.
        /// </summary>
        public IAudiometryReportSetup AudiometrySetup { get; private set; }

        public Facility Facility
        {
            get
            {
                return facility;
            }
        }

        /// <summary>
        /// Exposed through the interface type, so callers see only what IReportDataProvider offers.
        /// </summary>
        public IReportDataProvider ReportDataProvider
        {
            get { return reportDataProvider; }
        }

        public bool IsDesignTime { get; set; }


        private IConfiguration configuration;
        private Patient patient;
        private Session session;
        private Facility facility;
        /// <summary>
        /// Readonly, so the page placeholders and the generation time set in the constructor stay
        /// with this instance.
        /// </summary>
        private readonly ReportDataProvider reportDataProvider;

        /// <summary>
        /// Select is deferred. Every enumeration of the result builds fresh TestData objects in the
        /// order Lookup returns, so changes made to items from one pass are not seen on the next.
        /// </summary>
        public static IEnumerable<TestData> CreateDefaultOaeDataList(string selectedProtocol)
        {
            // One TestData per label, in lookup order. For example, a protocol with twelve labels
            // gives twelve rows, each with NaN for Emission, SNR and NF.
            return ProtocolFrequencyLabelsMapper.Lookup(selectedProtocol)
                .Select(f =>
                    new TestData
                    {
                        FrequencyLabel = f,
                        Emission = Double.NaN,
                        Result = Result.NoResult,
                        SNR = Double.NaN,
                        NF = Double.NaN
                    });
        }
    }
}
