/*
 * Extends the core data provider with change notification, a read-only Config and a settable
 * audiometry report setup.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using System.ComponentModel;

namespace ValbeLia.IxtadorSuiteCore.Interfaces
{
    public interface ISuiteDataProvider : IDataProvider, INotifyPropertyChanged
    {
        IConfiguration Config { get; }
        IAudiometryReportSetup AudiometrySetup { get; set; }
    }
}
