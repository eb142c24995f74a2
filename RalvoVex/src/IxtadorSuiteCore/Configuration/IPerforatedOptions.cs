using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available for a perforated tympanic membrane 
	/// Eustachian tube function result
	/// </summary>
	public interface IPerforatedOptions
	{
		/// <summary>
		/// Same graph and table options as IEtfOptions, without the normative curve.
		/// </summary>
		Option EtfGraph { get; set; }

		Option EtfTable { get; set; }
	}
}
