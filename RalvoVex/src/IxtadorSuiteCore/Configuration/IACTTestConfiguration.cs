namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for ACT/pure-tone thresholds
	/// </summary>
	public interface IACTTestConfiguration
	{
		/// <summary>
		/// Same label option type that the BKB-SIN and QuickSIN configurations use.
		/// </summary>
		ShowLabelsOptions ShowLabelsOptions { get; set; }
	}
}
