using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available on a screening graph
	/// </summary>
	public interface IScreeningGraphOptions
	{
		Option TympanometryGraph { get; set; }

		Option NormativeCurve { get; set; }

		Option TympInformation { get; set; }

		/// <summary>
		/// ReflexInformation is what this adds over ITympanometryGraphOptions; the other four match
		/// it.
		/// </summary>
		Option ReflexInformation { get; set; }

		Option TympReference { get; set; }
	}
}
