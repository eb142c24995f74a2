using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for BKB-SIN Tables
	/// </summary>
	public interface IBkbSinConfiguration
	{
		/// <summary>
		/// Uses EarBinaural rather than Ear, matching IQuickSinConfiguration.
		/// </summary>
		EarBinaural Layout { get; set; }
		SinGroupOptions SinGroupOptions { get; set; }
		ShowLabelsOptions ShowLabelsOptions { get; set; }
	}
}
