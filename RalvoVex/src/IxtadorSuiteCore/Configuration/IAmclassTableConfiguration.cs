using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Audiometric Classification Tables
	/// </summary>
	public interface IAmclassTableConfiguration
	{
		/// <summary>
		/// Selects which audiometry classification the table uses.
		/// </summary>
		AudiometryClassification AudiometryClassification { get; set; }
	}
}
