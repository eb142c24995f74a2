using System.Linq;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
	/// <summary>
	/// Converts classes from TympStarPro DLL into common tymp result objects
	/// </summary>
	public partial class TympStarProConverter
	{
		/// <summary>
		/// A single logger is shared by every part of this partial class.
		/// </summary>
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
	}
}
