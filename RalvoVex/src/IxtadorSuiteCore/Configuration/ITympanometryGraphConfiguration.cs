/*
 * Extends the base tympanometry settings (layout, probe tone, admittance status) with graph
 * display options, baseline and gradient states, and a wideband flag.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for displaying tympanometry graphs
	/// </summary>
	public interface ITympanometryGraphConfiguration : ITympanometryBaseConfiguration
	{
		TympanometryGraphOptions TympanometryGraphOptions { get; set; }

		OnOff BaselineStatus { get; set; }

		GradientStatus GradientStatus { get; set; }

		bool IsWideBand { get; set; }
	}
}
