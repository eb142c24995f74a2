/*
 * Sub-command carrying text content for the device log.
 */
namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    internal class WriteToDeviceLogCommand : SubCommand
    {
        public string Content
        {
            get;
            set;
        }
    }
}
