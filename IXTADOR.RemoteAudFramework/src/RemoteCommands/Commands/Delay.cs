/*
 * Sub-command carrying a DelayTime value.
 */
namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    using System.Xml.Serialization;

    public class Delay : SubCommand
    {
        public int DelayTime
        {
            get; set;
        }
    }
}
