using ValbeLia.IxtadorSuiteCore.Views.Reflex;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
    /// <summary>
    /// Interface for the Acoustic Reflex configuration
    /// </summary>
    public interface IReflexConfiguration : ITympanometryBaseConfiguration
    {
        /// <summary>
        /// Declares the same scales as IArltConfiguration and IReflexChartConfiguration.
        /// </summary>
        ReflexMlScale MlScale { get; set; }

        ReflexTimeBaseScale TimeBase { get; set; }
    }
}
