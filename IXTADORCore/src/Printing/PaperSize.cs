/*
 * Defines the supported paper sizes, A4 and Letter, as fixed Enumeration values with display text
 * from resources; the static constructor makes Letter the default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Properties;

namespace ValbeLia.IxtadorCore.Printing
{
	public sealed class PaperSize : Enumeration<PaperSize>
	{
		public static readonly PaperSize A4;
		public static readonly PaperSize Letter;

		static PaperSize()
		{
			A4 = new PaperSize("A4", Resources.PaperSizeA4);
			Letter = new PaperSize("Letter", Resources.PaperSizeLetter);

			Enumeration<PaperSize>.DefaultValue = Letter;
		}

		private PaperSize(string moniker, string linguaFranca)
			: base(moniker, linguaFranca)
		{
		}
	}
}
