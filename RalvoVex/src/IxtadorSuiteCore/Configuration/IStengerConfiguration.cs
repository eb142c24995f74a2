using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Stenger Results Tables
	/// </summary>
	public interface IStengerConfiguration
	{
		/// <summary>
		/// Source of the results shown, as a StengerSources value.
		/// </summary>
		StengerSources Source { get; set; }
	}
}
