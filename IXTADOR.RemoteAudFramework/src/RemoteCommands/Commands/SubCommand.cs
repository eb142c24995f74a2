/*
 * Base of all sub-commands, carrying their XML text.
 */
using System.Xml.Serialization;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    using System.Xml.Schema;

    public abstract class SubCommand
    {
        public string CommandXml
        {
            get;
            set;
        }
    }
}
