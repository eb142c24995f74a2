using ValbeLia.RalvoVex.Views.Reflex;

namespace ValbeLia.RalvoVex.Configuration.Reflex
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
