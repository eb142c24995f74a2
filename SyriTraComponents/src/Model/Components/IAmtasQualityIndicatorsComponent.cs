using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Report component for the AMTAS quality indicators; its configuration is read-only to callers.
    /// </summary>
    public interface IAmtasQualityIndicatorsComponent
    {
        AmtasQualityIndicatorsConfiguration Configuration { get; }
    }
}
