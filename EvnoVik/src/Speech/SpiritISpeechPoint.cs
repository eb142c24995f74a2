using System.Collections;
using System.Collections.Generic;
using EvnoVik.Utilities;
using System.Xml;
using System.Globalization;

namespace EvnoVik.Speech
{
    /// <summary>
    /// This class represents the speech point as it is saved in
    /// the Spirit database and returned by it procedures.
    /// </summary>
    public class SpiritISpeechPoint
    {
        public string ISF440ListName { get; set; }
        public string WordList { get; set; }
        public string Comment { get; set; } = string.Empty;
        public int Score { get; set; }
        /// <summary>
        /// Defaults to int.MinValue as a "not measured" marker; SaveToXml writes it out unchanged,
        /// as -2147483648, so readers of the XML must treat that value as absent.
        /// </summary>
        public double Intensity { get; set; } = int.MinValue;
        public int CorrectCount { get; set; }
        public int WordCount { get; set; }
        public double IntensityMasked { get; set; } = int.MinValue;
        public int WordCountDelta { get; set; }
        public ThresholdStatus Status { get; set; } = ThresholdStatus.Undefined;
        public bool HasMaskedThreshold { get; set; }
        public IList<SpiritISpeechWord> SpeechWords { get; set; } = new List<SpiritISpeechWord>();

        /// <summary>
        /// Appends one SpeechPoint element under parent, then one SpeechWord child per entry in
        /// SpeechWords, in list order. WordCount, WordCountDelta and HasMaskedThreshold are not
        /// written.
        /// </summary>
        public void SaveToXml(XmlElement parent)
        {
            XmlElement pointElement = XmlHelper.AddElement(parent, "SpeechPoint");
            XmlHelper.AddElement(pointElement, "Score", Score.ToString());
            XmlHelper.AddElement(pointElement, "WordsRepeatedCorrect", CorrectCount.ToString());
            // Doubles go through ToString with the invariant culture, so the decimal separator in
            // the XML does not depend on the machine's locale.
            XmlHelper.AddElement(pointElement, "Intensity1", Intensity.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement(pointElement, "Intensity1Masked", IntensityMasked.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement(pointElement, "Status1", Status.ToString());
            XmlHelper.AddElement(pointElement, "Comment", Comment);
            XmlHelper.AddElement(pointElement, "ISF440ListName", ISF440ListName);
            XmlHelper.AddElement(pointElement, "Wordlist", WordList);
            // SpeechWords starts as an empty list, so a point with no words still yields a valid
            // element; if it is set to null, this loop throws.
            foreach (SpiritISpeechWord speechWord in SpeechWords)
            {
                speechWord.SaveToXml(pointElement);
            }
        }
    }

    /// <summary>
    /// This class represents the speech word as it is saved in
    /// the Spirit database and returned by it procedures.
    /// </summary>
    public class SpiritISpeechWord
    {
        public string WordList { get; set; }
        public string Word { get; set; }
        public int Score { get; set; }

        /// <summary>
        /// Adds a SpeechWord element with WordList, Word and Score children under root.
        /// </summary>
        public void SaveToXml(XmlElement root)
        {
            XmlElement wordElement = XmlHelper.AddElement(root, "SpeechWord");
            XmlHelper.AddElement(wordElement, "WordList", WordList);
            XmlHelper.AddElement(wordElement, "Word", Word);
            XmlHelper.AddElement(wordElement, "Score", Score.ToString());
        }
    }
}
