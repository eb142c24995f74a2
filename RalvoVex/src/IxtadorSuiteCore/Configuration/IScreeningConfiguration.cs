using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Tympanometry and Acoustic Reflex Screening
	/// </summary>
	public interface IScreeningConfiguration
	{
		/// <summary>
		/// Layout and probe tone as in ITympanometryBaseConfiguration, which this does not extend.
		/// </summary>
		Ear Layout { get; set; }

		ProbeTone ProbeTone { get; set; }

		ScreeningGraphOptions ScreeningGraphOptions { get; set; }
	}
}
