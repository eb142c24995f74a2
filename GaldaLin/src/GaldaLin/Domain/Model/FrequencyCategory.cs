/*
 * Defines the Low and High frequency categories, whose display texts come from the standard and
 * full phrase resources, plus a list pairing each value with that text; Low is the default.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class FrequencyCategory : Enumeration<FrequencyCategory>
    {
        #region Public Properties

        public static readonly FrequencyCategory Low;

        public static readonly FrequencyCategory High;

        public static readonly List<Tuple<FrequencyCategory, string>> FrequencyCategoryTuples;
        #endregion

        #region Constructors

        static FrequencyCategory()
        {
            Low = new FrequencyCategory("Low", Resources.StandardPhrase);
            High = new FrequencyCategory("High", Resources.FullPhrase);
            // The list is built only after Low and High are assigned, because it reads their
            // LinguaFranca; entries run Low then High.
            FrequencyCategoryTuples = new List<Tuple<FrequencyCategory, string>>
                {
                    new Tuple<FrequencyCategory, string>(Low, Low.LinguaFranca),
                    new Tuple<FrequencyCategory, string>(High, High.LinguaFranca)
                };

            DefaultValue = Low;
        }

        private FrequencyCategory(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        #endregion
    }
}
