using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available on the ambient noise table
	/// </summary>
	public interface IAmbientTableOptions
	{
		/// <summary>
		/// One Option for each element the ambient table can display.
		/// </summary>
		Option ShowAverageNoiseLevel { get; set; }

		Option ShowLimits { get; set; }

		Option ShowMaxNoiseLevel { get; set; }

		Option ShowDistractionAlert { get; set; }
	}
}
