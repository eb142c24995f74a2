/*
 * Reads one speech item from an XML element: its text from Word, its wave file from FileName, and
 * its channel from the optional PrimaryChannel. The file name is stored relative to the wave
 * folder. All fields are set once in the constructor, and the properties only read them back.
 */
using System;
using System.Xml;
using IXTADOR.Common;

namespace AUDCommonCE.SpeechWaveData
{
    public class SpeechFragment
    {
        private readonly string word;
        private readonly string fileName;
        private readonly EarSide earSide = EarSide.Left;
        private int index;

        private const string WaveFolder = ".\\WaveFiles\\";

        /// <summary>
        /// The Word and FileName attributes must be present, otherwise reading .Value on a null
        /// attribute throws NullReferenceException.
        /// </summary>
        public SpeechFragment(XmlNode data, int index, bool sentense)
        {
            if (sentense)
            {
                // For sentences, each single space becomes four spaces, so "the cat" is stored as
                // "the    cat".
                word = data.Attributes["Word"].Value.Replace(" ", "    ");
            }
            else
            {
                word = data.Attributes["Word"].Value;
            }
            fileName = data.Attributes["FileName"].Value;
            // A case-insensitive ".\WaveFiles\" prefix is cut off, so ".\wavefiles\a.wav" becomes
            // "a.wav". In any other case, leading '.' and '\' characters are trimmed, so
            // ".\Other\b.wav" becomes "Other\b.wav".
            fileName = fileName.StartsWith(WaveFolder, StringComparison.CurrentCultureIgnoreCase) ?
                fileName.Substring(WaveFolder.Length) : fileName.TrimStart(".\\".ToCharArray());
            // A missing attribute or exactly "Left" keeps Left. Any other value, including a
            // lowercase "left", selects Right.
            if (data.Attributes["PrimaryChannel"] != null &&
                data.Attributes["PrimaryChannel"].Value != "Left")
            {
                earSide = EarSide.Right;
            }
            this.index = index;
        }

        public EarSide PrimaryChannel
        {
            // Returns the same value as EarSide1.
            get { return EarSide1; }
        }

        public EarSide EarSide1
        {
            get { return earSide; }
        }


        public string FileName
        {
            get { return fileName; }
        }

        public string Word
        {
            get { return word; }
        }

        public int Index
        {
            get { return index; }
        }

        public override string ToString()
        {
            return  Word + " @:" + FileName;
        }

    }
}
