/*
 * Defines the time-base choices 1, 15, 30, 45, 60 and 1000 as integers with matching display text,
 * and makes B15 the default. The monikers use an "Ml" prefix while the field names use "B", so
 * code that works with monikers sees "Ml15" and not "B15".
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public sealed class ReflexTimeBaseScale : Enumeration<ReflexTimeBaseScale>
    {
        public static readonly ReflexTimeBaseScale B1000 = new ReflexTimeBaseScale("Ml1000", "1000", 1000);
        public static readonly ReflexTimeBaseScale B1 = new ReflexTimeBaseScale("Ml1", "1", 1);
        public static readonly ReflexTimeBaseScale B15 = new ReflexTimeBaseScale("Ml15", "15", 15);
        public static readonly ReflexTimeBaseScale B30 = new ReflexTimeBaseScale("Ml30", "30", 30);
        public static readonly ReflexTimeBaseScale B45 = new ReflexTimeBaseScale("Ml45", "45", 45);
        public static readonly ReflexTimeBaseScale B60 = new ReflexTimeBaseScale("Ml60", "60", 60);

        /// <summary>
        /// The integer the choice stands for; B1000 holds 1000 even though it is declared first.
        /// </summary>
        private readonly int value;

        static ReflexTimeBaseScale()
        {
            DefaultValue = B15;
        }

        private ReflexTimeBaseScale(string moniker, string linguaFranca, int ml)
            : base(moniker, linguaFranca)
        {
            this.value = ml;
        }

        public int Value
        {
            get
            {
                return this.value;
            }
        }
    }
}
