using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available on a delta graph
	/// </summary>
	public interface IDeltaGraphOptions
	{
		/// <summary>
		/// Four independent Options, carried by IMultiHzDeltaGraphConfiguration as
		/// DeltaGraphOptions.
		/// </summary>
		Option DeltaGraph { get; set; }

		Option DeltaGraphDegrees { get; set; }

		Option DeltaInformation { get; set; }

		Option DeltaReference { get; set; }
	}
}
