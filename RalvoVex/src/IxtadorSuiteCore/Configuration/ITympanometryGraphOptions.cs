using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available on a tympanometry graph
	/// </summary>
	public interface ITympanometryGraphOptions
	{
		/// <summary>
		/// IScreeningGraphOptions repeats these four and adds ReflexInformation.
		/// </summary>
		Option TympanometryGraph { get; set; }

		Option NormativeCurve { get; set; }

		Option TympInformation { get; set; }

		Option TympReference { get; set; }
	}
}
