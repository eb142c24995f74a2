using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for displaying Eustachian tube function results
	/// for a perforated tympanic membranes 
	/// </summary>
	public interface IEtfPerforatedConfiguration
	{
		/// <summary>
		/// Unlike IEtfTableConfiguration, this carries no probe tone or admittance settings.
		/// </summary>
		Ear Layout { get; set; }

		PerforatedOptions PerforatedOptions { get; set; }
	}
}
