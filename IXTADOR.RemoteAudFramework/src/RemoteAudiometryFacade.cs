using System.Xml.Linq;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using IXTADOR.RemoteAudFramework.RemoteCommands;
using Microsoft.Practices.Prism.PubSubEvents;

namespace IXTADOR.RemoteAudFramework
{
    public class RemoteAudiometryFacade : IRemoteAudiometryFacade
    {
        private CommandQueue commandQueue;

        /* Facade constructor takes: the XSD that contains the list of allowable commands;
         * the event aggregator - we need this to distribute events to the UI; the device manager;
         * and whether the command data is string data.
         */
        public RemoteAudiometryFacade(
            string xsd,
            IEventAggregator aeventAggregator,
            IDeviceManager deviceMgr,
            bool isStringData = false)
        {
            commandQueue = new CommandQueue(xsd, aeventAggregator, isStringData, deviceMgr);
        }

        public int Stop()
        {
            // Returns how many pending commands were cleared, or 0 once the queue is gone.
            var res = commandQueue?.ClearPendingCommands() ?? 0;
            commandQueue?.Dispose();
            // Nulling the queue makes later Stop calls harmless, but QueueCommand after Stop will
            // throw on the null queue.
            commandQueue = null;
            return res;
        }

        public void QueueCommand(string command)
        {
        }

        public int QueueCommand(XDocument command)
        {
            // Returns the queue's result for this command; the facade passes it on unchanged.
            return commandQueue.QueueCommand(command);
        }
    }
}
