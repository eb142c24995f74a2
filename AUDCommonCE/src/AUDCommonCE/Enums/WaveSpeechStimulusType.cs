/*
 * Five stimulus kinds, 0 to 4: multi-syllabic first, then sentence, then single-syllabic.
 */
namespace AUDCommonCE.Enums
{
    public enum WaveSpeechStimulusType
    {
        MultiSyllabicNumber = 0,
        MultiSyllabicWord = 1,
        Sentence = 2,
        SingleSyllabicNumber = 3,
        SingleSyllabicWord = 4
    }
}
