using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available on an Eustachian tube graph or table
	/// </summary>
	public interface IEtfOptions
	{
		Option EtfGraph { get; set; }

		Option EtfTable { get; set; }

		/// <summary>
		/// Perforated membranes use IPerforatedOptions, which has no normative curve option.
		/// </summary>
		Option NormativeCurve { get; set; }
	}
}
