/*
 * Defines the two reflex table row choices, ShowAll and ShowDbHlOnly, as a closed enumeration with
 * monikers and localized phrases. It also provides a moniker tuple list, and makes ShowAll the
 * default.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	public sealed class ReflexTableRows : Enumeration<ReflexTableRows>
	{
		public static readonly ReflexTableRows ShowDbHlOnly;
        public static readonly ReflexTableRows ShowAll;

        public static readonly List<System.Tuple<ReflexTableRows, string>> ReflexTableRowtTuples;

        static ReflexTableRows()
        {
            // The moniker string is cased differently from the field name; it is the string placed
            // in the tuple list.
            ShowDbHlOnly = new ReflexTableRows("ShowDbHLOnly", Resources.ReflexTableShowDbHlOnlyPhrase);
            ShowAll = new ReflexTableRows("ShowAll", Resources.ReflexTableShowAllPhrase);

            // Lists ShowAll before ShowDbHlOnly, the reverse of declaration order, and needs both
            // values to exist first.
            ReflexTableRowtTuples = new List<System.Tuple<ReflexTableRows, string>>()
            {
                new System.Tuple<ReflexTableRows, string>(ShowAll, ShowAll.Moniker),
                new System.Tuple<ReflexTableRows, string>(ShowDbHlOnly, ShowDbHlOnly.Moniker)
            };

            DefaultValue = ShowAll;
        }

		/// <summary>
		/// Private, so the two static values are the only instances.
		/// </summary>
		private ReflexTableRows(string moniker, string linguaFranca) 
			: base(moniker, linguaFranca)
		{
		}	
	}
}
