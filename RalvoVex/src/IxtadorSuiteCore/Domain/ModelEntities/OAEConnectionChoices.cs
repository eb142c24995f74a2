using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// Representation for OAE hardware connection choices.
	/// </summary>
	public class OAEConnectionChoices : Enumeration<OAEConnectionChoices>
	{
		/// <summary>
		/// Private so Corti and None stay the only instances; moniker is the fixed identifier,
		/// linguaFranca the localized display text.
		/// </summary>
		private OAEConnectionChoices(string moniker, string linguaFranca) : base(moniker, linguaFranca) { }

		/// <summary>
		/// Gets the choice for OAE hardware connection.
		/// </summary>
		public static OAEConnectionChoices Corti = new OAEConnectionChoices("Corti", Resources.CortiNamePhrase);

		/// <summary>
		/// Gets the choice for OAE hardware connection.
		/// </summary>
		public static OAEConnectionChoices None = new OAEConnectionChoices("None", Resources.NonePhrase);

		/// <summary>
		/// Gets an enumeration of OAE Connection choices.
		/// </summary>
		public static List<Tuple<string, OAEConnectionChoices>> OaeConnectionList = new List<Tuple<string, OAEConnectionChoices>>
		{
			new Tuple<string, OAEConnectionChoices>(Corti.LinguaFranca, Corti),
			new Tuple<string, OAEConnectionChoices>(None.LinguaFranca, None),
		};

		/// <summary>
		/// Static field initializers run in textual order before this body, so Corti and None must
		/// stay declared above OaeConnectionList, which reads their LinguaFranca.
		/// </summary>
		static OAEConnectionChoices()
		{
			DefaultValue = Corti;
		}
	}
}
