using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining which options are available on an Otoscopy graph
	/// </summary>
	public interface IOtoscopyGraphOptions
	{
		Option Comments { get; set; }

		/// <summary>
		/// This member named DateTime shadows System.DateTime inside implementing classes.
		/// </summary>
		Option DateTime { get; set; }
	}
}
