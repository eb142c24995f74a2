/*
 * Builds a WaveFile sub command from its element, keeping the raw XML and copying the cd, wordList
 * and word attributes by exact, case-sensitive name.
 */
using System.Linq;
using System.Xml.Linq;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    public class WaveFileSubCommandFactory : AbstractCommandFactory
    {

        public override SubCommand CreateSubCommand(XElement element)
        {
            var command = new WaveFile { CommandXml = element.ToString() };
            
            if (element.HasAttributes)
            {
                // Other attributes are ignored, attribute order does not matter, and a missing
                // attribute leaves its field unassigned.
                foreach (var attribute in element.Attributes().ToList())
                {
                    if (attribute.Name.ToString().Equals("cd"))
                    {
                        command.cd = attribute.Value;
                    }

                    else if (attribute.Name.ToString().Equals("wordList"))
                    {
                        command.wordList = attribute.Value;
                    }

                    else if (attribute.Name.ToString().Equals("word"))
                    {
                        command.word = attribute.Value;
                    }
                }

            }
            return command;
        }
    }
}
