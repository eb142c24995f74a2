/*
 * Two-valued enumeration of comment-continuation choices, each pairing a fixed moniker with a
 * localized phrase from resources. The static constructor creates both instances and makes
 * DontContinue the default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	public sealed class ContinueCommentOptions : Enumeration<ContinueCommentOptions>
	{
		public static readonly ContinueCommentOptions Continue;
		public static readonly ContinueCommentOptions DontContinue;

		private ContinueCommentOptions(string moniker, string linguaFranca)
			: base(moniker, linguaFranca)
		{
		}

		static ContinueCommentOptions()
		{
			Continue = new ContinueCommentOptions("Continue",
				Resources.ContinueCommentPhrase);
			DontContinue = new ContinueCommentOptions("DontContinue",
				Resources.DontContinueCommentPhrase);

			DefaultValue = DontContinue;
		}
	}
}
