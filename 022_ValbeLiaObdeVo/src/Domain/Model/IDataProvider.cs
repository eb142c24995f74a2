using System.ComponentModel;
using ValbeLia.ObdeVo.Domain.ModelEntities;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Configurations;
using ValbeLia.ObdeVo.Interfaces;

namespace ValbeLia.ObdeVo.Domain.Model
{

    /// <summary>
    /// Current patient, session, facility and report data shared by views and reports.
    /// </summary>
    public interface IDataProvider : INotifyPropertyChanged
    {
        Patient Patient { get; }

        Session Session { get; }

        PrincipalHolder<Session> SessionHolder { get; }

        Facility Facility { get; }

        IReportDataProvider ReportDataProvider { get; }

        IReportSetup ReportSetup { get; }

        /// <summary>
        /// True when used by a designer instead of at run time.
        /// </summary>
        bool IsDesignTime { get; set; }

        IReportConfiguration ReportConfiguration { get; }
    }
}
