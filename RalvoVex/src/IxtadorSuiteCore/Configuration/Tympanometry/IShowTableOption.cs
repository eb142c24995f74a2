using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry
{
	/// <summary>
	/// Interface for defining the show table option
	/// </summary>
	public interface IShowTableOption
	{
		/// <summary>
		/// Used by IMultiHzConfiguration as its ShowTableOption.
		/// </summary>
		Option ShowTable { get; set; }
	}
}
