using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.ZendeRex.Views
{
    /// <summary>
    /// Exposes the IValueProvider used to supply text settings values.
    /// </summary>
    public interface ITextSettingsValueProvider
    {
        IValueProvider ValueProvider { get; }
    }
}
