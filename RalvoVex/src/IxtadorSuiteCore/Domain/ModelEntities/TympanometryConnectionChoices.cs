/*
 * Defines a fixed set of tympanometry connection choices, each built from a moniker and a resource
 * phrase. The static constructor creates the four choices, then a list that pairs each choice's
 * display text with the choice, then sets the default. Code that fills a picker can read
 * TympanometryConnectionList directly.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	public class TympanometryConnectionChoices : Enumeration<TympanometryConnectionChoices>
	{
		public static readonly TympanometryConnectionChoices TympStarPro;
		public static readonly TympanometryConnectionChoices TympStarClassic;
		public static readonly TympanometryConnectionChoices Norrinix;
		public static readonly TympanometryConnectionChoices None;
		/// <summary>
		/// Holds one tuple per choice, in declaration order with None last; the string in each
		/// tuple is that choice's LinguaFranca text.
		/// </summary>
		public static List<Tuple<string, TympanometryConnectionChoices>> TympanometryConnectionList;

		static TympanometryConnectionChoices()
		{
			TympStarPro = new TympanometryConnectionChoices("TympStarPro", Resources.TympStarProNamePhrase);
			TympStarClassic = new TympanometryConnectionChoices("TympStarClassic", Resources.TympStarNamePhrase);
			Norrinix = new TympanometryConnectionChoices("Norrinix", Resources.Brinodor9NamePhrase);
			None = new TympanometryConnectionChoices("None", Resources.NonePhrase);
			// Built after all four choices exist; built earlier, the tuples would hold nulls.
			TympanometryConnectionList = new List<Tuple<string, TympanometryConnectionChoices>>
			{
				new Tuple<string, TympanometryConnectionChoices>(TympStarPro.LinguaFranca, TympStarPro),
				new Tuple<string, TympanometryConnectionChoices>(TympStarClassic.LinguaFranca, TympStarClassic),
				new Tuple<string, TympanometryConnectionChoices>(Norrinix.LinguaFranca, Norrinix),
				new Tuple<string, TympanometryConnectionChoices>(None.LinguaFranca, None)
			};
			// The default is TympStarPro, not None.
			DefaultValue = TympStarPro;
		}

		/// <summary>
		/// Private, so instances are created only inside this class, in the static constructor.
		/// </summary>
		private TympanometryConnectionChoices(string moniker, string linguaFranca)
			   : base(moniker, linguaFranca) { }
	}
}
