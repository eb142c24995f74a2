/*
 * Report setup that also exposes a read-only IsGraphsFullyConnected flag.
 */
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorSuiteCore.Reports.Audiometry
{
    public interface IAudiometryReportSetup : IReportSetup
    {
        bool IsGraphsFullyConnected { get; }
    }
}
