using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for displaying tympanometry graphs and tables
	/// </summary>
	public interface ITympanometryBaseConfiguration
	{
		/// <summary>
		/// Base of the tympanometry graph, ETF table, reflex and ARLT configurations.
		/// </summary>
		Ear Layout { get; set; }

		ProbeTone ProbeTone { get; set; }

		AdmittanceStatus AdmittanceStatus { get; set; }
	}
}
