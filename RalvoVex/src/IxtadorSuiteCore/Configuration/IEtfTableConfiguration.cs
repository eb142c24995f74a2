using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Eustachian tube function tables
	/// </summary>
	public interface IEtfTableConfiguration : ITympanometryBaseConfiguration
	{
		/// <summary>
		/// Layout, probe tone and admittance status come from ITympanometryBaseConfiguration; these
		/// add intact-membrane options.
		/// </summary>
		IntactOptions IntactOptions { get; set; }
		
		OnOff BaselineStatus { get; set; }
	}
}
