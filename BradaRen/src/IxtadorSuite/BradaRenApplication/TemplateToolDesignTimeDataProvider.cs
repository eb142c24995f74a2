/*
 * Supplies fixed placeholder content to the reporting framework: a patient, a session holding one
 * OAE distortion-product test, a facility, and page-number placeholders, so templates can show
 * sample values without real records. Everything is built once in the constructor, and the
 * properties return those same objects. IsDesignTime is set to true, which marks this provider as
 * the sample-data counterpart to TemplateToolReportDataProvider. It reads its report configuration
 * from the configuration object passed in, which TemplateToolUtil shares with the other provider.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using static ValbeLia.IxtadorOAEScreener.Protocol;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using DateTime = System.DateTime;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;
using IxtadorSDataProvider = ValbeLia.IxtadorCore.Domain.Model.IDataProvider;
using IxtadorSPatient = ValbeLia.IxtadorCore.Domain.ModelEntities.Patient;
using IxtadorSTest = ValbeLia.IxtadorCore.Domain.ModelEntities.Test;
using TestType = ValbeLia.GaldaLin.Domain.Model.TestType;

namespace ValbeLia.IxtadorSuite.BradaRenApplication
{
    public class TemplateToolDesignTimeDataProvider : NotifyPropertyChanged, IDataProvider
    {
        private IConfiguration configuration;
        private IxtadorSPatient patient;
        private Session session;
        private Facility facility;
        private ReportDataProvider reportDataProvider;


        public TemplateToolDesignTimeDataProvider(IConfiguration defaultConfiguration)
        {
            IsDesignTime = true;
            configuration = defaultConfiguration;

            // Page and TotalPages are literal letters rather than numbers, so a template shows
            // markers where real page counts would appear. The generation time is taken once, when
            // the provider is built.
            reportDataProvider = new ReportDataProvider
            {
                Page = "X",
                TotalPages = "Y",
                ReportGenerationTime = DateTime.Now,
                ReportConfiguration = defaultConfiguration.ReportConfiguration
            };

            // Angle-bracketed texts mark fields as placeholders; the fixed birthdate and
            // identifier give templates concrete values to lay out.
            patient = new IxtadorSPatient
            {
                Birthdate = new DateTime(1962, 4, 24),
                FirstName = new ShortText("<First Name>"),
                LastName = new ShortText("<Last Name>"),
                Gender = Gender.Male,
                Identifier = new ShortText("123456789abcdef")
            };

            session = new Session()
            {
                CreationDate = new DateTime(2013, 6, 25, 1, 26, 25),
            };

            var _test = new SoundAudiometry(Enumeration<TestType>.DefaultValue)
            {
                ExaminerName = new ShortText("<Aud Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                CreationDate = new DateTime(2013, 6, 25, 1, 26, 25),
                FacilityName = new ShortText("<Aud Facility Name>"),
                Reliability = new ShortText("<Aud Reliability>"),
                PhysicianName = new ShortText("<Physician Name>"),
                InstrumentSerialNumber = new ShortText("A123456789abcdef"),
                InstrumentCalibrationDate = new DateTime(2012, 5, 14, 14, 23, 15),
                InstrumentDescription = new ShortText("<Aud Instrument Description>"),
                Ear = Ear.Right,
            };

            // Sample facility returned by the Facility property; every address and contact field
            // is filled so that template layouts using any of them have text to show.
            facility = new Facility
            {
                Name = "Design Time Facility",
                Address1 = "1234 Design Time Rd",
                Address2 = "Suite A",
                City = "Design Town",
                State = "ST",
                Zip = "00000",
                Country = "USA",
                Fax = "555-123-4567",
                Phone = "555-765-4321",
                Url = "http://www.designtime.example",
                Email = "email@designtime.example",
            };

            // The test data list is built from the same protocol as Protocol, so the frequency
            // labels match that protocol.
            var oaeTest = new DpTest
            {
                ExaminerName = new ShortText("<OAE Examiner Name>"),
                ExaminerLicense = new ShortText("<Examiner License>"),
                CreationDate = new DateTime(2013, 6, 25, 1, 26, 25),
                FacilityName = new ShortText("<OAE Facility Name>"),
                InstrumentSerialNumber = new ShortText("A123456789"),
                InstrumentDescription = new ShortText("<OAE Instrument Description>"),
                Protocol = DP15_12.RawData,
                TestType = ValbeLia.IxtadorOAEScreener.Model.TestType.DP.Value,
                TestDataList = CreateDefaultOaeDataList(DP15_12.RawData),
                PhysicianName = new ShortText("<OAE Physician Name>"),
                Marked = true,
            };

            // This DP test is the only test added to the session.
            session.Add(oaeTest);
        }

        public IConfiguration Config
        {
            get { return configuration; }
        }

        public ValbeLia.IxtadorCore.Configurations.IReportConfiguration ReportConfiguration
        {
            get { return configuration.ReportConfiguration; }
        }

        public IxtadorSPatient Patient
        {
            get { return patient; }
            set { patient = value; }
        }

        /// <summary>
        /// Not set in this class, so it stays null unless a caller assigns it.
        /// </summary>
        public PrincipalHolder<Session> SessionHolder { get; set; }

        public Session Session
        {
            get { return session; }
        }

        /// <summary>
        /// Returns whatever AudiometrySetup holds; its setter is private and the constructor does
        /// not assign it.
        /// </summary>
        ValbeLia.IxtadorCore.Interfaces.IReportSetup IxtadorSDataProvider.ReportSetup
        {
            get { return AudiometrySetup; }
        }

        public IAudiometryReportSetup AudiometrySetup { get; private set; }

        public Facility Facility
        {
            get { return facility; }
        }

        public IReportDataProvider ReportDataProvider
        {
            get { return reportDataProvider; }
        }


        /// <summary>
        /// Set to true by the constructor; the public setter lets callers change it afterwards.
        /// </summary>
        public bool IsDesignTime { get; set; }

        /// <summary>
        /// Returns one entry per frequency label that ProtocolFrequencyLabelsMapper gives for the
        /// protocol. Emission, SNR and NF are NaN and Result is NoResult, so no measured value is
        /// shown. If the lookup gives five labels, the result has five entries. Select is lazy, so
        /// each enumeration builds new TestData objects.
        /// </summary>
        public static IEnumerable<TestData> CreateDefaultOaeDataList(string selectedProtocol)
        {
            return ProtocolFrequencyLabelsMapper.Lookup(selectedProtocol)
                .Select(f => new TestData
                {
                    FrequencyLabel = f,
                    Emission = double.NaN,
                    Result = ValbeLia.IxtadorOAEScreener.Model.Result.NoResult,
                    SNR = double.NaN,
                    NF = double.NaN
                });
        }
    }
}
