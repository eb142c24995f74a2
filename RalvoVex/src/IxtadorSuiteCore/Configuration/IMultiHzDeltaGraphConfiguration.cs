using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for displaying multi-frequency tympanometry graphs
	/// </summary>
	public interface IMultiHzDeltaGraphConfiguration
	{
		/// <summary>
		/// Does not extend ITympanometryBaseConfiguration, so it has no probe tone or admittance
		/// status.
		/// </summary>
		Ear Layout { get; set; }

		MultiHzSubTestType SubTestType { get; set; }

		DeltaGraphOptions DeltaGraphOptions { get; set; }
	}
}
