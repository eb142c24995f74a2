using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for QuickSIN results; its configuration is read-only to callers.
    /// </summary>
    public interface IQuickSinComponent
    {
        QuickSinConfiguration Configuration { get; }
    }
}
