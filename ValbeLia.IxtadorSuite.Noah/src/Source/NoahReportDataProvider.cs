/*
 * Supplies the patient, session, facility and report settings that the report code reads for an
 * audiometry report. The constructor fixes the patient and session. The facility, the report
 * configuration and the application configuration are looked up from their singletons on each
 * read.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using IConfiguration = ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.IConfiguration;

namespace ValbeLia.IxtadorSuite.Noah.Source
{
    public class NoahReportDataProvider : NotifyPropertyChanged, ISuiteDataProvider
    {
        public Patient Patient { get; private set; }

        public Session Session { get; private set; }

        public PrincipalHolder<Session> SessionHolder { get; private set; }

        public Facility Facility => FacilityUtil.Instance.GetFacility();

        public IReportDataProvider ReportDataProvider { get; private set; }

        /// <summary>
        /// ReportSetup returns AudiometrySetup, which stays null until a caller assigns it.
        /// </summary>
        public IReportSetup ReportSetup => AudiometrySetup;

        /// <summary>
        /// Gets or sets Is this a design-time context?
        /// </summary>
        public bool IsDesignTime { get; set; }

        /// <summary>
        /// Gets the report configuration
        /// </summary>
        public IReportConfiguration ReportConfiguration =>
            ValbeLia.IxtadorSuite.Domain.ModelEntities.MainOffice.Instance.GetReportConfiguration();

        public IConfiguration Config => IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance;

        public IAudiometryReportSetup AudiometrySetup { get; set; }
        
        public NoahReportDataProvider(Patient patient, Session session)
        {
            Patient = patient;

            // A null session is replaced with a new one dated now, so Session and SessionHolder
            // are never null after construction.
            Session = session ?? new Session {CreationDate = System.DateTime.Now};
            SessionHolder = new PrincipalHolder<Session>(Session);

            // ReportConfiguration is read once here, so the inner provider keeps the configuration
            // object that was returned at construction time.
            ReportDataProvider = new ReportDataProvider {ReportConfiguration = ReportConfiguration};
            IsDesignTime = false;
        }
    }
}
