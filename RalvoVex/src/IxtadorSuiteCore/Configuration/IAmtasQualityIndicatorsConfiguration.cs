namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for the AMTAS quality indicator table
	/// </summary>
	public interface IAmtasQualityIndicatorsConfiguration
	{
        /// <summary>
        /// Typed as AmtasQualityIndicatorOptions rather than the IAmtasQualityIndicatorOptions
        /// interface.
        /// </summary>
        AmtasQualityIndicatorOptions AmtasQualityIndicatorOptions { get; set; }
	}
}
