using System.Xml.Linq;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
    /// <summary>
    /// Turns an inbound XML command into a Command object.
    /// </summary>
    public interface ICommandController
    {
        /// <summary>
        ///     Accepts an XDocument containing a command and loads it into the command list
        ///     In the case where the command is a query return command,  the response will be trasmitted
        ///     directly back to the sockethandlerasync delegate for summary observation/sending.
        /// </summary>
        /// <param name="command">The command received from the comms thread</param>
        Command LoadCommand(XDocument command);
    }
}
