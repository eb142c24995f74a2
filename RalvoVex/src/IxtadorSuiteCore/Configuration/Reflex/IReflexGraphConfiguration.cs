using ValbeLia.IxtadorSuiteCore.Views.Reflex;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
	/// <summary>
	/// Interface for a Reflex or ARLT Graph
	/// </summary>
	public interface IReflexGraphConfiguration : IReflexFamilyGraphConfiguration
	{
		/// <summary>
		/// Adds the chart scales to the shared reflex family settings.
		/// </summary>
		ReflexMlScale MlScale { get; set; }

		ReflexTimeBaseScale TimeBase { get; set; }
	}
}
