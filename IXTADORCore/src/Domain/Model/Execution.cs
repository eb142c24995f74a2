/*
 * Defines the two execution modes, Manual and Automatic, as fixed instances.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public sealed class Execution : Enumeration<Execution>
    {
        public static readonly Execution Manual = new Execution("Manual");
        public static readonly Execution Automatic = new Execution("Automatic");

        static Execution()
        {
            // Manual is the default when nothing else is chosen.
            DefaultValue = Manual;
        }

        /// <summary>
        /// Private, so these two are the only instances, and each is built from a moniker alone,
        /// with no display phrase.
        /// </summary>
        private Execution(string moniker) : base(moniker)
        {
        }
    }
}
