/*
 * Defines the two ipsi/contra layout choices, Horizontal and Vertical, as a closed enumeration,
 * each with a moniker and a localized display phrase. It also provides a list pairing each value
 * with its moniker, and makes Horizontal the default.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	public sealed class ReflexIpsiContraLayout : Enumeration<ReflexIpsiContraLayout>
	{
		public static readonly ReflexIpsiContraLayout Horizontal;
        public static readonly ReflexIpsiContraLayout Vertical;

        /// <summary>
        /// Pairs each value with its moniker, the shape that ReflexChartConfiguration hands to a
        /// Mapper for Ear and ProbeTone.
        /// </summary>
        public static readonly List<System.Tuple<ReflexIpsiContraLayout, string>> ReflexIpsiContraLayoutTuples;

        static ReflexIpsiContraLayout()
        {
            Horizontal = new ReflexIpsiContraLayout("Horizontal", Resources.HorizontalLayoutPhrase);
            Vertical = new ReflexIpsiContraLayout("Vertical", Resources.VerticalLayoutPhrase);

            // Built after both values exist; built any earlier, the tuples would hold nulls.
            ReflexIpsiContraLayoutTuples = new List<System.Tuple<ReflexIpsiContraLayout, string>>()
            {
                new System.Tuple<ReflexIpsiContraLayout, string>(Horizontal, Horizontal.Moniker),
                new System.Tuple<ReflexIpsiContraLayout, string>(Vertical, Vertical.Moniker)
            };

            DefaultValue = Horizontal;
        }

		/// <summary>
		/// Private, so only the static constructor can create values.
		/// </summary>
		private ReflexIpsiContraLayout(string moniker, string linguaFranca) 
			: base(moniker, linguaFranca)
		{
		}	
	}
}
