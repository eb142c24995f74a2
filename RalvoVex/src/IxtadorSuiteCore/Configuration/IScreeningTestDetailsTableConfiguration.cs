using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Tympanometry and Acoustic Reflex Screening
	/// </summary>
	public interface IScreeningTestDetailsTableConfiguration
	{
		/// <summary>
		/// Selects the audiometry classification for the test details table.
		/// </summary>
		AudiometryClassification AudiometryClassification { get; set; }
	}
}
