using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Speech Table Results
	/// </summary>
	public interface ISpeechTableResultsConfiguration
	{
		/// <summary>
		/// Named SpeechTableLayout rather than Layout, unlike the other configuration interfaces.
		/// </summary>
		Ear SpeechTableLayout { get; set; }

		SpeechTableOptions SpeechTableOptions { get; set; }
	}
}
