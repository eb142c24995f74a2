/*
 * Holds the settable options object for the ambient noise table configuration.
 */
namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public interface IAmbientTableConfiguration
    {
        AmbientTableOptions AmbientTableOptions { get; set; }
    }
}
