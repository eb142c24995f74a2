using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for BKB-SIN results; its configuration is read-only to callers.
    /// </summary>
    public interface IBkbSinComponent
    {
        BkbSinConfiguration Configuration { get; }
    }
}
