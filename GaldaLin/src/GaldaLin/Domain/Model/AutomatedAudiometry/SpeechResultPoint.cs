/*
 * Records one scored point of a speech test: stimulus and masking levels, percent score, word
 * count, word list name and point status.
 */
namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class SpeechResultPoint
    {        
        /// <summary>
        ///  Stimulus level of the speech point
        /// </summary>
        public double StimulusLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing here checks the range, so values outside 0 to 100 are kept as given.
        /// </summary>
        public double ScorePercent
        {
            get;
            set;
        }

        public PointStatus SpeechPointStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as a double, not an integer.
        /// </summary>
        public double NumberOfWords
        {
            get;
            set;
        }

        public double MaskingLevel
        {
            get;
            set;
        }

        public string WordListName
        {
            get;
            set;
        }

    }
}
