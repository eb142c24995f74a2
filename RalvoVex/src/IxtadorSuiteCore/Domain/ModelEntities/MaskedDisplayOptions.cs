/*
 * Defines the masked display options Replace and Both as static Enumeration instances, each built
 * from a moniker and a resource phrase. The private constructor allows no other instances.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public class MaskedDisplayOptions : Enumeration<MaskedDisplayOptions>
    {
        public static readonly MaskedDisplayOptions Replace;
        public static readonly MaskedDisplayOptions Both;

        static MaskedDisplayOptions()
        {
            Replace = new MaskedDisplayOptions("Replace", Resources.MaskingReplacesUnmasked);
            Both = new MaskedDisplayOptions("Both", Resources.MaskingDisplaysBoth);
            // This runs after both instances are created, so DefaultValue gets the constructed
            // Replace instance rather than null.
            DefaultValue = Replace;
        }

        private MaskedDisplayOptions(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
