/*
 * Facade contract that queues an XML command document or stops, with each call returning an int.
 */
using System.Xml.Linq;

namespace IXTADOR.RemoteAudFramework
{
    public interface IRemoteAudiometryFacade
    {
        int QueueCommand(XDocument command);

        int Stop();
    }
}
