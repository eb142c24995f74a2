/*
 * Exposes read-only default text styles for a template's header and body text.
 */
using ValbeLia.IxtadorCore.Configurations;

namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
    public interface ITemplateConfigurationDefaults
    {
        TextSettings HeaderTextSettings { get; }
        TextSettings TextSettings { get; }
    }
}
