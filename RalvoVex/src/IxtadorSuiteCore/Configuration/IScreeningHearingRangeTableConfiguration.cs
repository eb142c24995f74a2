using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Tympanometry and Acoustic Reflex Screening
	/// </summary>
	public interface IScreeningHearingRangeTableConfiguration
	{
		/// <summary>
		/// Selects the audiometry classification for the hearing range table.
		/// </summary>
		AudiometryClassification AudiometryClassification { get; set; }
	}
}
