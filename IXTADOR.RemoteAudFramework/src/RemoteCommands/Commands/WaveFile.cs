/*
 * Sub-command naming a wave file by its cd, word list and word attributes.
 */
using System.Xml.Serialization;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    public class WaveFile : SubCommand
    {
        public WaveFile()
        {
            // Empty strings rather than null, so the three attributes always hold a value.
            cd = string.Empty;
            wordList = string.Empty;
            word = string.Empty;
        }

        [XmlAttribute("cd")]
        public string cd { get; set; }

        [XmlAttribute("wordList")]
        public string wordList { get; set; }

        [XmlAttribute("word")]
        public string word { get; set; }
    }
}
