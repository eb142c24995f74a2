using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available for speech table results
	/// </summary>
	public interface ISpeechOptions
	{
		/// <summary>
		/// Every entry is an OrderedOption, as in IAmtasQualityIndicatorOptions, not the plain
		/// Option of graph settings.
		/// </summary>
		OrderedOption Ear { get; set; }

		OrderedOption TestType { get; set; }

		OrderedOption SignalType { get; set; }

		OrderedOption WordList { get; set; }

		OrderedOption Assist { get; set; }

		OrderedOption Score { get; set; }

		OrderedOption IntensityLevel { get; set; }

		OrderedOption IntensityMaskingLevel { get; set; }
	}
}
