/*
 * A named, ordered list of speech fragments, tagged with a speech type and a syllabic type. One
 * constructor takes those values directly and starts with an empty list. The other reads them from
 * an XML element's Type, Syllabic and Name attributes, then turns each child node into a
 * SpeechFragment with a running index from 0. Sentence handling of the word text applies to every
 * fragment of a Sentences or QuickSIN track.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AUDCommonCE.Enums;

namespace AUDCommonCE.SpeechWaveData
{
    public class SpeechTrack
    {
        private readonly string name;
        private readonly WaveSpeechType waveSpeechType;
        private readonly WaveSpeechSyllabicTypes waveSpeechSyllabicTypes;

        private readonly List<SpeechFragment> speechFragments =
            new List<SpeechFragment>();

        /// <summary>
        /// Starts with no fragments; callers fill the list through SpeechFragments.
        /// </summary>
        public SpeechTrack(WaveSpeechType speechType, WaveSpeechSyllabicTypes syllabicType, string name)
        {
            waveSpeechType = speechType;
            waveSpeechSyllabicTypes = syllabicType;
            this.name = name;
        }

        public SpeechTrack(XmlNode data)
        {
            string syllubicText = data.Attributes["Syllabic"].Value;
            // "N/A" is stored as Multi. Enum.Parse ignores case but throws ArgumentException for
            // any name that matches neither enum.
            syllubicText = syllubicText == "N/A" ? "Multi" : syllubicText;
            waveSpeechType = (WaveSpeechType)Enum.Parse(typeof(WaveSpeechType),
                data.Attributes["Type"].Value, true);
            waveSpeechSyllabicTypes = (WaveSpeechSyllabicTypes)Enum.Parse(typeof(WaveSpeechSyllabicTypes),
                syllubicText, true);
            name = data.Attributes["Name"].Value;
            // The first child node gets index 0, the next gets 1, and so on in document order.
            int index = 0;
            foreach (XmlNode node in data.ChildNodes)
            {
                // The flag depends only on the track type, so it is the same for every child.
                bool sentense = waveSpeechType == WaveSpeechType.Sentences ||
                    waveSpeechType == WaveSpeechType.QuickSIN;
                SpeechFragments.Add(new SpeechFragment(node, index++, sentense));
            }
        }

        public string Name
        {
            get { return name; }
        }

        public WaveSpeechType WaveSpeechType
        {
            get { return waveSpeechType; }
        }

        public WaveSpeechSyllabicTypes WaveSpeechSyllabicTypes
        {
            get { return waveSpeechSyllabicTypes; }
        }

        /// <summary>
        /// Returns the track's own list, not a copy, so changes made by callers change the track.
        /// </summary>
        public List<SpeechFragment> SpeechFragments
        {
            get { return speechFragments; }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
