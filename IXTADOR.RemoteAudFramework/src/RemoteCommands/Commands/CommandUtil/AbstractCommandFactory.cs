/*
 * Base type for factories that turn one XML element into a SubCommand.
 */
using System.Xml.Linq;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    public abstract class AbstractCommandFactory
    {
        public abstract SubCommand CreateSubCommand(XElement element);
    }
}
