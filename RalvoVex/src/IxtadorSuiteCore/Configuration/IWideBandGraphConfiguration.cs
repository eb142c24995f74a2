using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for displaying wideband results graphs
	/// </summary>
	public interface IWideBandGraphConfiguration
	{
		/// <summary>
		/// Not tied to ITympanometryGraphConfiguration, whose IsWideBand flag is a separate
		/// setting.
		/// </summary>
		Ear Layout { get; set; }

		WideBandSubTestType SubTestType { get; set; }

		WideBandGraphOptions WideBandGraphOptions { get; set; }
	}
}
