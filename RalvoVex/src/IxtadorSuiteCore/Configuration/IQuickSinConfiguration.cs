using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for QuickSIN Tables
	/// </summary>
	public interface IQuickSinConfiguration
	{
		/// <summary>
		/// Same three settings as IBkbSinConfiguration, so both SIN tables are configured alike.
		/// </summary>
		EarBinaural Layout { get; set; }
		SinGroupOptions SinGroupOptions { get; set; }
		ShowLabelsOptions ShowLabelsOptions { get; set; }
	}
}
