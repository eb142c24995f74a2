/*
 * Declares the sources a report draws on: the current patient, session and its holder, facility,
 * report data, setup and configuration, plus a settable design-time flag; as
 * INotifyPropertyChanged it lets bindings follow changes.
 */
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorCore.Domain.Model
{

    public interface IDataProvider : INotifyPropertyChanged
    {
        Patient Patient { get; }

        Session Session { get; }

        PrincipalHolder<Session> SessionHolder { get; }

        Facility Facility { get; }

        IReportDataProvider ReportDataProvider { get; }

        IReportSetup ReportSetup { get; }

        bool IsDesignTime { get; set; }

        IReportConfiguration ReportConfiguration { get; }
    }
}
