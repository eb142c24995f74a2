/*
 * Settable settings for an audiogram results table: ear layout, transducer type, measurement type,
 * display options and frequency category.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Audiogram results tables
	/// </summary>
	public interface IAudiogramTableConfiguration
	{
		Ear Layout { get; set; }

		TransducerTypes TransducerType { get; set; }

		AudiogramTableTests MeasurementType { get; set; }

		AudiogramTableOptions AudiogramTableOptions { get; set; }

		FrequencyCategory FrequencyCategory { get; set; }
	}
}
