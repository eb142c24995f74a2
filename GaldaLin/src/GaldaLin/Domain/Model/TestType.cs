/*
 * Defines ten test types as an Enumeration whose monikers are fixed strings matching the field
 * names, while the display labels come from localized resources. PureToneLowFrequency is the
 * default, not Alternate, which is declared first.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class TestType : Enumeration<TestType>
    {
        #region Public Properties

        public static readonly TestType Alternate;

        public static readonly TestType PureToneLowFrequency;

        public static readonly TestType PureToneHighFrequency;

        public static readonly TestType Sisi;

        public static readonly TestType Speech;

        public static readonly TestType QuickSin;

        public static readonly TestType Bkb;

        public static readonly TestType Stenger;

        public static readonly TestType AutomatedAudiometry;

        public static readonly TestType ACT;
        #endregion

        #region Constructors

        static TestType()
        {
            Alternate = new TestType("Alternate", Resources.Alternate);
            PureToneLowFrequency = new TestType("PureToneLowFrequency", Resources.PureToneLowFrequency);
            PureToneHighFrequency = new TestType("PureToneHighFrequency", Resources.PureToneHighFrequency);
            Sisi = new TestType("Sisi", Resources.Sisi);
            Speech = new TestType("Speech", Resources.Speech);
            // For QuickSin, Bkb, Stenger and ACT, the label comes from a phrase resource whose key
            // differs from the field name; the moniker still equals the field name.
            QuickSin = new TestType("QuickSin", Resources.QuickSINPhrase);
            Bkb = new TestType("Bkb", Resources.BkbPhrase);
            // Inside this class, Stenger names this TestType field, not the separate Stenger
            // enumeration type.
            Stenger = new TestType("Stenger", Resources.StengerTestPhrase);
            AutomatedAudiometry = new TestType("AutomatedAudiometry", Resources.AutomatedAudiometry);
            ACT = new TestType("ACT", Resources.ACTPhrase);

            DefaultValue = PureToneLowFrequency;
        }

        private TestType(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
        #endregion
    }
}
