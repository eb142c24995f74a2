/*
 * Exposes a speech results table configuration that callers can both read and replace.
 */
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    public interface ISpeechTableResultsComponent
    {
        SpeechTableResultsConfiguration Configuration { get; set; }
    }
}
