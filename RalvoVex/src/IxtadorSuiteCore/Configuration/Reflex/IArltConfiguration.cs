using ValbeLia.IxtadorSuiteCore.Views.Reflex;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
	/// <summary>
	/// Interface for the Acoustic Reflex Latency / Threshold configuration
	/// </summary>
	public interface IArltConfiguration : ITympanometryBaseConfiguration
	{
		/// <summary>
		/// Same members as IReflexConfiguration, but the two interfaces stay distinct types.
		/// </summary>
		ReflexMlScale MlScale { get; set; }

		ReflexTimeBaseScale TimeBase { get; set; }
    }
}
