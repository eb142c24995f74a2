using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry
{
	/// <summary>
	/// Interface for defining which options are available on a multi-freq tymp graph
	/// </summary>
	public interface IMultiHzGraphOptions
	{
		/// <summary>
		/// One Option for each element of the multi-frequency graph, each set independently.
		/// </summary>
		Option Tone226Hz  { get; set; }

		Option Delta { get; set; }

		Option Resonance { get; set; }

		Option Tymp3 { get; set; }

		Option Tymp4 { get; set; }

		Option Tymp5 { get; set; }
	}
}
