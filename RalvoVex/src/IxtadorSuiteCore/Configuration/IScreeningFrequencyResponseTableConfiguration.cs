using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Tympanometry and Acoustic Reflex Screening
	/// </summary>
	public interface IScreeningFrequencyResponseTableConfiguration
	{
		/// <summary>
		/// Shares this one setting with the hearing-range and test-details screening tables.
		/// </summary>
		AudiometryClassification AudiometryClassification { get; set; }
	}
}
