using System.ComponentModel;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;

namespace TestSupport
{
    /// <summary>
    /// Test helper shared by the test projects (linked into each that needs it): the data a report or
    /// screen hands its views at run time, the session shown (none unless given) and, where the test
    /// sets them, the report's page data and configuration; no patient, facility or setup.
    /// </summary>
    internal sealed class SessionData : IDataProvider
    {
        public SessionData(Session session = null)
        {
            Session = session;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public Patient Patient => null;
        public Session Session { get; }
        public PrincipalHolder<Session> SessionHolder => null;
        public Facility Facility => null;
        public IReportDataProvider ReportDataProvider { get; set; }
        public IReportSetup ReportSetup => null;
        public bool IsDesignTime { get; set; }
        public IReportConfiguration ReportConfiguration { get; set; }
    }
}
