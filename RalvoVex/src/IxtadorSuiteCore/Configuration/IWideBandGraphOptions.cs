using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available on a wideband graph
	/// </summary>
	public interface IWideBandGraphOptions
	{
		/// <summary>
		/// Wideband counterparts of the graph, information and reference options, without a
		/// normative curve.
		/// </summary>
		Option WideBandTympanometryGraph { get; set; }

		Option WideBandTympInformation { get; set; }

		Option WideBandTympReference { get; set; }
	}
}
