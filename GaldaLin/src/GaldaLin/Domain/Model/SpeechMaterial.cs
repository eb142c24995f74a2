/*
 * Defines the Words, Numbers and Sentences speech materials, each with its English name as moniker
 * and localized text as label. Both GetEnglishMoniker overloads map a value or a moniker string to
 * that English name by checking the three values in order, and return the input's moniker or the
 * string itself when nothing matches.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public class SpeechMaterial : Enumeration<SpeechMaterial>
    {
        #region Public Properties

        public static readonly SpeechMaterial Words;

        public static readonly SpeechMaterial Numbers;

        public static readonly SpeechMaterial Sentences;

        #endregion

        #region Constructors

        static SpeechMaterial()
        {
            // The moniker is the English name and the label is the localized text.
            Words = new SpeechMaterial(nameof(Words), Resources.Words);
            Numbers = new SpeechMaterial(nameof(Numbers), Resources.Numbers);
            Sentences = new SpeechMaterial(nameof(Sentences), Resources.Sentences);

            // This line runs after all three fields are assigned, so GetEnglishMoniker(Words)
            // returns Words; the default is then built as a separate instance with Words' moniker
            // and label.
            DefaultValue = new SpeechMaterial(GetEnglishMoniker(Words), Resources.Words);
        }

        private SpeechMaterial(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
            // While the static fields are still being assigned, this instance is not yet one of
            // them, so the lookup falls through and keeps the given moniker.
            Moniker = GetEnglishMoniker(this);
        }

        #endregion

        public static string GetEnglishMoniker(SpeechMaterial speechMaterial)
        {
            if (Equals(speechMaterial, Words))
            {
                return nameof(Words);
            }

            if (Equals(speechMaterial, Numbers))
            {
                return nameof(Numbers);
            }

            if (Equals(speechMaterial, Sentences))
            {
                return nameof(Sentences);
            }

            // A value that is none of the three keeps its own moniker; speechMaterial must not be
            // null, because its Moniker is read here.
            return speechMaterial.Moniker;
        }

        public static string GetEnglishMoniker(string monikerValue)
        {
            if (Equals(monikerValue, Words.Moniker))
            {
                return nameof(Words);
            }

            if (Equals(monikerValue, Numbers.Moniker))
            {
                return nameof(Numbers);
            }

            if (Equals(monikerValue, Sentences.Moniker))
            {
                return nameof(Sentences);
            }

            // Strings that match none of the three monikers, null included, come back unchanged.
            return monikerValue;
        }
    }
}
