/*
 * Gives screens one place to read the current session, patient, facility, configuration and report
 * data, mostly by reading the MainOffice, Configuration and FacilityUtil singletons on each
 * access. The constructor wraps MainOffice.Instance in a holder that watches its Session and
 * copies each new session into SessionHolder, so listeners on SessionHolder follow session swaps.
 * A private ReportDataProvider keeps the report configuration taken from MainOffice. It is
 * refreshed when report, audiometry or tympanometry settings change and each time
 * ReportDataProvider is read. OaeSessionData lazily builds one shared OaeSessionDataChanges that
 * forwards SessionHolder events.
 */
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;


namespace ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities
{
    public class DataProvider : NotifyPropertyChanged, ISuiteDataProvider
    {
        private readonly PrincipalHolder<MainOffice> mainOfficeHolder;

        private readonly ReportDataProvider reportDataProvider;

        public DataProvider()
        {
            mainOfficeHolder = new PrincipalHolder<MainOffice>
            {
                Principal = MainOffice.Instance
            };

            // When MainOffice's Session changes, OnMainOfficeSessionChange moves SessionHolder to
            // the new session.
            mainOfficeHolder.Add(x => x.Session, OnMainOfficeSessionChange);

            // Starts on the session MainOffice holds at construction; later swaps arrive through
            // the handler registered above.
            SessionHolder = new PrincipalHolder<Session>
            {
                Principal = mainOfficeHolder.Principal.Session
            };

            reportDataProvider = new ReportDataProvider
            {
                ReportConfiguration = mainOfficeHolder.Principal.GetReportConfiguration()
            };

            // Configuration changes reach OnConfigurationChanged, which refreshes the report
            // configuration held by reportDataProvider.
            Configuration.Instance.PropertyChanged += OnConfigurationChanged;

            IsDesignTime = false;
        }

        private void OnConfigurationChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three settings lead to a refresh; any other configuration change is
            // ignored.
            if (e.PropertyName == Configuration.ReportConfigurationPropertyName ||
                e.PropertyName == Configuration.AudiometryConfigurationPropertyName ||
                e.PropertyName == Configuration.TympanometryConfigurationPropertyName)
            {
                reportDataProvider.ReportConfiguration = MainOffice.Instance.GetReportConfiguration();
                // Listeners are told ReportConfiguration changed, although that property reads
                // MainOffice afresh on every get anyway.
                RaisePropertyChangedEvent("ReportConfiguration");
            }
        }

        /// <summary>
        /// Reports changes to the open session to the OAE screen, which shows the screener tests
        /// among the session's tests.
        /// </summary>
        public static OaeSessionDataChanges OaeSessionData => oaeSessionData ??= new OaeSessionDataChanges();

        /// <summary>
        /// Created on the first read of OaeSessionData and then reused for every later read.
        /// </summary>
        private static OaeSessionDataChanges oaeSessionData;

        public Session Session => MainOffice.Instance.Session;
        public PrincipalHolder<Session> SessionHolder { get; }

        /// <summary>
        /// Through IDataProvider the report setup is the audiometry setup, so it is null until
        /// AudiometrySetup is assigned.
        /// </summary>
        IReportSetup IDataProvider.ReportSetup => AudiometrySetup;

        public IAudiometryReportSetup AudiometrySetup { get; set; }

        public IConfiguration Config => Configuration.Instance;

        public IReportConfiguration ReportConfiguration => MainOffice.Instance.GetReportConfiguration();

        public Patient Patient => MainOffice.Instance.Patient;

        public Facility Facility => FacilityUtil.Instance.GetFacility();

        public IReportDataProvider ReportDataProvider
        {
            get
            {
                // Reassigned on every read, so callers get the current configuration even if no
                // change event came first.
                reportDataProvider.ReportConfiguration = MainOffice.Instance.GetReportConfiguration();
                return reportDataProvider;
            }
        }

        /// <summary>
        /// this solves the XAML designer failing because of expected missing configuration
        /// </summary>
        public bool IsDesignTime { get; set; }

        private void OnMainOfficeSessionChange(object sender, PropertyChangedEventArgs e)
        {
            SessionHolder.Principal = mainOfficeHolder.Principal.Session;
        }

        /// <summary>
        /// Raises OaeChangedEvent whenever the open session, or anything in it, changes.
        /// </summary>
        public class OaeSessionDataChanges
        {
            /// <summary>
            /// Each instance builds its own DataProvider, whose SessionHolder follows MainOffice's
            /// session.
            /// </summary>
            private readonly DataProvider dataProvider = new DataProvider();

            public OaeSessionDataChanges()
            {
                // Swaps of the session and property changes inside it are both forwarded unchanged
                // as OaeChangedEvent.
                dataProvider.SessionHolder.PropertyChanged += (sender, e) => OaeChangedEvent?.Invoke(sender, e);
                dataProvider.SessionHolder.PrincipalsPropertiesChanged += (sender, e) => OaeChangedEvent?.Invoke(sender, e);
            }

            public event PropertyChangedEventHandler OaeChangedEvent;
        }
    }
}
