/*
 * Exposes one read-only IValueProvider, the interface's only member.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public interface ITextSettingsValueProvider
    {
        IValueProvider ValueProvider { get; }
    }
}
