/*
 * Defines the fixed set of speech material kinds as named instances of an enumeration base, each
 * pairing a moniker with a display phrase from the resources. Unknown is registered as the default
 * value.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class SpeechType : Enumeration<SpeechType>
    {
        #region Public Fields

        public static readonly SpeechType Unknown = new SpeechType("Unknown", Resources.UnknownPhrase);
        public static readonly SpeechType MonoSyllabicWords = new SpeechType("MonoSyllabicWords",  Resources.MonoSyllabicWordsPhrase);
        public static readonly SpeechType MultiSyllabicWords = new SpeechType("MultiSyllabicWords",  Resources.MultiSyllabicWordsPhrase);
        public static readonly SpeechType Numbers = new SpeechType("Numbers",  Resources.Numbers);
        public static readonly SpeechType Sentences = new SpeechType("Sentences",  Resources.Sentences);

        #endregion

        #region Constructor
        /// <summary>
        /// Static field initializers run before this body, so Unknown is already assigned when it
        /// becomes DefaultValue.
        /// </summary>
        static SpeechType()
        {
            DefaultValue = Unknown;
        }

        private SpeechType(string moniker, string phrase) : base(moniker, phrase)
        {
        }


        #endregion

    }
}
