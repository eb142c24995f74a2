using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available on a reflex table
	/// </summary>
	public interface IReflexOptions
	{
		/// <summary>
		/// Threshold and decay display are switched independently.
		/// </summary>
		Option Threshold { get; set; }

		Option Decay { get; set; }
	}
}
