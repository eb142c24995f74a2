/*
 * Turns an XML command document into a Command object by handing it to a CommandFactory that is
 * built around the device manager.
 */
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil;
using Microsoft.Practices.Prism.PubSubEvents;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
    using System.Xml.Linq;

    public class CommandController : ICommandController
    {
        private global::IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil.CommandFactory commandFactory;

        private IEventAggregator eventAggregator;

        public CommandController(IDeviceManager manager)
        {
            // The factory receives the device manager, so each sub-command it creates can reach
            // the connected device.
            commandFactory = new CommandFactory(manager);
        }

        public CommandController(IEventAggregator aeventAggregator)
        {
            this.eventAggregator = aeventAggregator;
        }

        public global::IXTADOR.RemoteAudFramework.RemoteCommands.Commands.Command LoadCommand(XDocument document)
        {
            // All parsing and sub-command creation happens inside CommandFactory.CreateCommand;
            // this method passes the document through and returns the factory's result.
            return commandFactory.CreateCommand(document);
        }
    }
}
