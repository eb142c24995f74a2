/*
 * A closed set of two client age groups. Each group is a static instance made by the private
 * constructor from its moniker alone.
 */
using System.ComponentModel;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// Client age group. Adult is the default.
    /// </summary>
    public sealed class SuiteClientAge : Enumeration<SuiteClientAge>
    {
        static SuiteClientAge()
        {
            // Adult is declared after Infant, but both exist before this line runs.
            DefaultValue = Adult;
        }

        public static readonly SuiteClientAge Infant = new SuiteClientAge("Infant");
        public static readonly SuiteClientAge Adult = new SuiteClientAge("Adult");

        private SuiteClientAge(string moniker)
            : base(moniker)
        {
        }
    }
}
