/*
 * Builds a fixed set of audiometry connection choices as static instances of an Enumeration
 * subclass. The static constructor creates each one from a moniker and a display phrase read from
 * Resources. It then fills a list that pairs each instance's LinguaFranca text with the instance,
 * and sets DefaultValue to AudioStarPro. The private constructor means the five fields are the
 * only instances.
 */
using System;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public class AudiometryConnectionChoices : Enumeration<AudiometryConnectionChoices>
    {
        public static readonly AudiometryConnectionChoices AudioStarPro;
        public static readonly AudiometryConnectionChoices Pello;
        public static readonly AudiometryConnectionChoices Beldevia;
        public static readonly AudiometryConnectionChoices Norrinix;
        public static readonly AudiometryConnectionChoices None;

        /// <summary>
        /// Holds one (text, instance) pair per choice, in the order AudioStarPro, Pello, Beldevia,
        /// Norrinix, None. The string in each pair is that instance's LinguaFranca.
        /// </summary>
        public static System.Collections.Generic.List<Tuple<string, AudiometryConnectionChoices>>
            AudiometryConnectionTupleList;

        static AudiometryConnectionChoices()
        {
            // The moniker here is "AudioStar", not the field name AudioStarPro, so a lookup by
            // moniker must use this string.
            AudioStarPro = new AudiometryConnectionChoices("AudioStar",
                Resources.AudioStarProNamePhrase);
            Pello = new AudiometryConnectionChoices("Pello", Resources.PelloNamePhrase);
            Beldevia = new AudiometryConnectionChoices("Beldevia", Resources.Ixtador61NamePhrase);
            Norrinix = new AudiometryConnectionChoices("Norrinix", Resources.Brinodor9NamePhrase);
            None = new AudiometryConnectionChoices("None", Resources.NonePhrase);

            // This list must be built after all five fields are assigned, because each tuple reads
            // LinguaFranca from an instance that would otherwise still be null.
            AudiometryConnectionTupleList = new System.Collections.Generic.List<Tuple<string, AudiometryConnectionChoices>>
            {
                new Tuple<string, AudiometryConnectionChoices>(AudioStarPro.LinguaFranca, AudioStarPro),
                new Tuple<string, AudiometryConnectionChoices>(Pello.LinguaFranca, Pello),
                new Tuple<string, AudiometryConnectionChoices>(Beldevia.LinguaFranca, Beldevia),
                new Tuple<string, AudiometryConnectionChoices>(Norrinix.LinguaFranca, Norrinix),
                new Tuple<string, AudiometryConnectionChoices>(None.LinguaFranca, None)
            };
            //default is AudioStarPro
            DefaultValue = AudioStarPro;
        }

        private AudiometryConnectionChoices(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
