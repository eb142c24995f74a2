/*
 * Wide-band sub-test types, each with a moniker and a second text taken from Resources;
 * WBStandard226 is the default. The static constructor builds three ordered lists pairing values
 * with monikers: all tabs, the report tabs, and the user tabs only. Field initializers run before
 * the constructor body, so all eleven instances exist when the lists are built.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public sealed class WideBandSubTestType : Enumeration<WideBandSubTestType>
    {
        static WideBandSubTestType()
        {
            DefaultValue = WBStandard226;

            // Ten entries: every declared value except UserTab, in declaration order.
            SubTestTypesTuples = new List<Tuple<WideBandSubTestType, string>>
            {
                new Tuple<WideBandSubTestType, string>(WBStandard226, WBStandard226.Moniker),
                new Tuple<WideBandSubTestType, string>(WBStandard678, WBStandard678.Moniker),
                new Tuple<WideBandSubTestType, string>(WBStandard800, WBStandard800.Moniker),
                new Tuple<WideBandSubTestType, string>(WBStandard1000, WBStandard1000.Moniker),
                new Tuple<WideBandSubTestType, string>(WBT, WBT.Moniker),
                new Tuple<WideBandSubTestType, string>(Absorbance, Absorbance.Moniker),
                new Tuple<WideBandSubTestType, string>(Diff, Diff.Moniker),
                new Tuple<WideBandSubTestType, string>(UserTab1, UserTab1.Moniker),
                new Tuple<WideBandSubTestType, string>(UserTab2, UserTab2.Moniker),
                new Tuple<WideBandSubTestType, string>(UserTab3, UserTab3.Moniker)
            };
            // Report subset: the four WBStandard entries and Diff are left out, leaving WBT,
            // Absorbance and the three user tabs.
            ReportSubTestTypeTuples = new List<Tuple<WideBandSubTestType, string>>
            {
                new Tuple<WideBandSubTestType, string>(WBT, WBT.Moniker),
                new Tuple<WideBandSubTestType, string>(Absorbance, Absorbance.Moniker),
                new Tuple<WideBandSubTestType, string>(UserTab1, UserTab1.Moniker),
                new Tuple<WideBandSubTestType, string>(UserTab2, UserTab2.Moniker),
                new Tuple<WideBandSubTestType, string>(UserTab3, UserTab3.Moniker)
            };

            // The tail of the report list, holding just UserTab1 to UserTab3.
            ReportUserSubTestTypeTuples = new List<Tuple<WideBandSubTestType, string>>
            {
                new Tuple<WideBandSubTestType, string>(UserTab1, UserTab1.Moniker),
                new Tuple<WideBandSubTestType, string>(UserTab2, UserTab2.Moniker),
                new Tuple<WideBandSubTestType, string>(UserTab3, UserTab3.Moniker)
            };
        }

        private WideBandSubTestType(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        public static readonly WideBandSubTestType WBStandard226 = new WideBandSubTestType("WBStandard226", Resources.WideBandStandard226Phrase);
        public static readonly WideBandSubTestType WBStandard678 = new WideBandSubTestType("WBStandard678", Resources.WideBandStandard678Phrase);
        public static readonly WideBandSubTestType WBStandard800 = new WideBandSubTestType("WBStandard800", Resources.WideBandStandard800Phrase);
        public static readonly WideBandSubTestType WBStandard1000 = new WideBandSubTestType("WBStandard1000", Resources.WideBandStandard1000Phrase);
        public static readonly WideBandSubTestType WBT = new WideBandSubTestType("WBT", Resources.WBTPhrase);
        public static readonly WideBandSubTestType Absorbance = new WideBandSubTestType("Absorbance", Resources.ABSPhrase);
        public static readonly WideBandSubTestType Diff = new WideBandSubTestType("Diff", Resources.DiffPhrase);
        public static readonly WideBandSubTestType UserTab1 = new WideBandSubTestType("UserTab1", Resources.WBUserTab1Phrase);
        public static readonly WideBandSubTestType UserTab2 = new WideBandSubTestType("UserTab2", Resources.WBUserTab2Phrase);
        public static readonly WideBandSubTestType UserTab3 = new WideBandSubTestType("UserTab3", Resources.WBUserTab3Phrase);
        /// <summary>
        /// Created like the others but placed in none of the three lists, so code that walks the
        /// lists never meets it.
        /// </summary>
        public static readonly WideBandSubTestType UserTab = new WideBandSubTestType("UserTab", Resources.WBUserTabPhrase);

        /// <summary>
        /// Each list is shared by all callers, so changing its contents changes it for every
        /// reader.
        /// </summary>
        public static readonly List<Tuple<WideBandSubTestType, string>> SubTestTypesTuples;
        public static List<Tuple<WideBandSubTestType, string>> ReportSubTestTypeTuples;
        public static List<Tuple<WideBandSubTestType, string>> ReportUserSubTestTypeTuples;
    }
}
