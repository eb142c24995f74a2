/*
 * Sub-command carrying the AllowEFF flag.
 */
using System.Xml.Serialization;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    internal class SpeechFilterCommand : SubCommand
    {
        public bool AllowEFF
        {
            get; set;
        }
    }
}
