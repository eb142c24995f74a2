/*
 * Defines the device-independent units per inch and maps a paper size to page dimensions in those
 * units. A4 gives 796.8 by 1123.2; any other size falls back to Letter, 816 by 1056.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Printing;

namespace ValbeLia.IxtadorCoreReporting.Reports
{
	public class ReportUtil
	{
		public const int UnitsPerInch = 96;

		#region Methods
		public static Size LookupPageSize(PaperSize paperSize)
		{
			Size size = new Size(8.5 * UnitsPerInch, 11 * UnitsPerInch); //Letter

			if (Equals(paperSize, PaperSize.A4))
				size = new Size(8.3 * UnitsPerInch, 11.7 * UnitsPerInch); //A4

			return size;
		} 
		#endregion
	}
}
