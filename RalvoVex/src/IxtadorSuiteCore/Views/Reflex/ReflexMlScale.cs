/*
 * Defines a fixed set of signed scale steps: five positive and five negative, with magnitudes from
 * .16 to .80, each pairing a moniker, a display string and a double. The private constructor is
 * the only way to make instances, so this set is closed, and the static constructor makes Nl16 the
 * default.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public sealed class ReflexMlScale : Enumeration<ReflexMlScale>
    {
        public static readonly ReflexMlScale Pl16 = new ReflexMlScale("Pl16", ".16", .16);
        public static readonly ReflexMlScale Pl32 = new ReflexMlScale("Pl32", ".32", .32);
        public static readonly ReflexMlScale Pl48 = new ReflexMlScale("Pl48", ".48", .48);
        public static readonly ReflexMlScale Pl64 = new ReflexMlScale("Pl64", ".64", .64);
        public static readonly ReflexMlScale Pl80 = new ReflexMlScale("Pl80", ".80", .80);
        public static readonly ReflexMlScale Nl16 = new ReflexMlScale("Nl16", "-.16", -.16);
        public static readonly ReflexMlScale Nl32 = new ReflexMlScale("Nl32", "-.32", -.32);
        public static readonly ReflexMlScale Nl48 = new ReflexMlScale("Nl48", "-.48", -.48);
        public static readonly ReflexMlScale Nl64 = new ReflexMlScale("Nl64", "-.64", -.64);
        public static readonly ReflexMlScale Nl80 = new ReflexMlScale("Nl80", "-.80", -.80);

        /// <summary>
        /// The number each step holds; the display text given to the base matches it, so Nl48 shows
        /// "-.48" and holds -0.48.
        /// </summary>
        private readonly double value;


        /// <summary>
        /// Static field initializers run before this body, so Nl16 already exists when it becomes
        /// the default.
        /// </summary>
        static ReflexMlScale()
        {
            DefaultValue = Nl16;
        }

        private ReflexMlScale(string moniker, string linguaFranca, double ml)
            : base(moniker, linguaFranca)
        {
            this.value = ml;
        }

        public double Value
        {
            get
            {
                return this.value;
            }
        }
    }
}
