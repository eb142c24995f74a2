/*
 * Runtime counterpart to the design-time provider. It exposes the shared configuration, an empty
 * session and patient, a report setup built from the configuration, and the facility from
 * FacilityUtil. IsDesignTime is false. TemplateToolUtil passes it to the report manager alongside
 * the design-time provider and sets the logo path on its configuration after construction.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Printing;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using IxtadorSPatient = ValbeLia.IxtadorCore.Domain.ModelEntities.Patient;
using IxtadorSSession = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;


namespace ValbeLia.IxtadorSuite.BradaRenApplication
{
    public class TemplateToolReportDataProvider : NotifyPropertyChanged, IDataProvider
    {
        private readonly IReportDataProvider reportDataProvider;
        private readonly IConfiguration configuration;
        private readonly IxtadorSSession session;
        private readonly TemplateToolReportSetup audiometrySetup;
        private readonly IxtadorSPatient patient;

        public TemplateToolReportDataProvider(IConfiguration configuration)
        {
            IsDesignTime = false;

            // Only the report configuration is set; page fields and generation time keep their
            // defaults, unlike the design-time provider.
            reportDataProvider = new ReportDataProvider
            {
                ReportConfiguration = configuration.ReportConfiguration
            };

            this.configuration = configuration;
            session = new IxtadorSSession();
            // The setup copies its values now, so later edits to the configuration, such as
            // TemplateToolUtil's logo path, do not reach it.
            audiometrySetup = new TemplateToolReportSetup(configuration);
            patient = new IxtadorSPatient();
        }

        /// <summary>
        /// Not set in this class, so it is null unless a caller assigns it.
        /// </summary>
        public PrincipalHolder<IxtadorSSession> SessionHolder { get; set; }

        public IxtadorSSession Session
        {
            get { return session; }
        }

        IReportSetup IDataProvider.ReportSetup
        {
            get { return AudiometrySetup; }
        }

        public IConfiguration Config
        {
            get { return configuration; }
        }

        public IAudiometryReportSetup AudiometrySetup
        {
            get { return audiometrySetup; }
        }

        public ValbeLia.IxtadorCore.Configurations.IReportConfiguration ReportConfiguration
        {
            get { return configuration.ReportConfiguration; }
        }

        public IxtadorSPatient Patient
        {
            get { return patient; }
        }

        public Facility Facility
        {
            // Fetched from the FacilityUtil singleton on every read, not cached, so each access
            // reflects whatever that singleton returns at the time.
            get { return FacilityUtil.Instance.GetFacility(); }
        }

        public IReportDataProvider ReportDataProvider
        {
            get { return reportDataProvider; }
        }

        public bool IsDesignTime { get; set; }
    }
}
