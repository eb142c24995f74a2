using System.Xml.Linq;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
    /// <summary>
    ///     updated for command-pattern objects oriented interface
    /// </summary>
    public interface ICommandInvoker
    {
        /// <summary>
        ///     For inbound commands, this does some rudimentary
        ///     validation of an xml document to prevent bad commands
        ///     from getting through to SetCommand.   The calling code should
        ///     use the returned value before calling SetCommand(...)
        ///     For outbound, it will return the enum command type.
        /// </summary>
        /// <param name="command">A session throughput command</param>
        /// <returns></returns>
        bool PreValidateCommand(XDocument command);

        /// <summary>
        ///     A command to receive a command... returns false
        ///     if the command id is wrong or the buffer is clogged
        /// </summary>
        /// <param name="command">an XDocument</param>
        /// <returns></returns>
        bool SetCommand(XDocument command);


        /// <summary>
        /// Must be assigned before commands that touch the device are executed.
        /// </summary>
        IDeviceManager DeviceManager { get; set; }

        /// <summary>
        ///     The xml ID of the currently executing command in the remote framework queue
        /// </summary>
        int CurrentCommandId { get; }

        /// <summary>
        ///     Sets a concurrent queue for a parsed command, processing requests or executing commands
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        int TryExecuteCommand(XDocument command);
    }
}
