/*
 * Defines the two places on a page, Header and Footer, as fixed Enumeration values, each pairing a
 * stable moniker with display text from resources; Header is the default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Properties;

namespace ValbeLia.IxtadorCore.Printing
{
	public sealed class PaperLocation : Enumeration<PaperLocation>
	{
		public static readonly PaperLocation Header;
		public static readonly PaperLocation Footer;

		static PaperLocation()
		{
			Header = new PaperLocation("Header", Resources.PaperLocationHeader);
			Footer = new PaperLocation("Footer", Resources.PaperLocationFooter);

			Enumeration<PaperLocation>.DefaultValue = Header;
		}

		private PaperLocation(string moniker, string linguaFranca)
			: base(moniker, linguaFranca)
		{
		}
	}
}
