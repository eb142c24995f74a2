/*
 * Supplies the data that report rendering reads for thumbnails: a Session and a Patient created in
 * the constructor, a ThumbnailReportSetup, and a ReportDataProvider built from the given
 * configuration. Everything except Facility is created once and returned unchanged afterwards, and
 * Facility is fetched again from FacilityUtil on every access.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using ValbeLia.IxtadorSuiteCore.Domain;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorSuite.BradaRenApplication;

namespace VelraLin
{
    public class ThumbnailReportDataProvider : NotifyPropertyChanged, IDataProvider
    {
        public ThumbnailReportDataProvider(IConfiguration configuration)
        {
            // Starts false. The property is settable, so callers may change it afterwards.
            IsDesignTime = false;

            reportDataProvider = new ReportDataProvider{ ReportConfiguration = configuration.ReportConfiguration };
            this.configuration = configuration;
            session = new Session();
            audiometrySetup = new ThumbnailReportSetup(configuration);
            patient = new Patient();
        }

        /// <summary>
        /// Not assigned anywhere in this class, and separate from Session, which always returns the
        /// session created in the constructor.
        /// </summary>
        public PrincipalHolder<Session> SessionHolder { get; set; }

        public Session Session
        {
            get
            {
                return session;
            }
        }

        /// <summary>
        /// The explicit implementation returns the same ThumbnailReportSetup as AudiometrySetup, so
        /// both interfaces see one object.
        /// </summary>
        IReportSetup IDataProvider.ReportSetup
        {
            get { return AudiometrySetup; }
        }

        public IAudiometryReportSetup AudiometrySetup
        {
            get
            {
                return audiometrySetup;
            }
        }

        public IConfiguration Config
        {
            get
            {
                return configuration;
            }
        }

        /// <summary>
        /// Reads through to the configuration on each access, so it follows later changes, unlike
        /// the setup values copied at construction.
        /// </summary>
        public IReportConfiguration ReportConfiguration
        {
            get
            {
                return configuration.ReportConfiguration;
            }
        }

        public Patient Patient
        {
            get
            {
                return patient;
            }
        }

        /// <summary>
        /// Not cached: each read calls FacilityUtil.Instance.GetFacility() again.
        /// </summary>
        public Facility Facility
        {
            get
            {
                return FacilityUtil.Instance.GetFacility();
            }
        }

        public IReportDataProvider ReportDataProvider
        {
            get { return reportDataProvider; }
        }

        public bool IsDesignTime { get; set; }

        private readonly IReportDataProvider reportDataProvider;
        private readonly IConfiguration configuration;
        private readonly Session session;
        private readonly ThumbnailReportSetup audiometrySetup;
        private readonly Patient patient;
    }
}
