using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available on an audiogram table
	/// </summary>
	public interface IAudiogramTableOptions
	{
		/// <summary>
		/// One Option for each optional element of the audiogram table.
		/// </summary>
		Option ShowTransducer { get; set; }

		Option ShowMeasurementType { get; set; }

		Option ShowMaskingColumn { get; set; }

		Option ShowFrequencyRange { get; set; }
	}
}
