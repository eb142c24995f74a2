// Stand-in for CommunicationTools.dll (not served): the helper that binds one event channel of an
// instrument's communication, and the trace logger that writes that channel's text to the trace.
// Only the members that the project's code calls.
using System.Diagnostics;
using System.IO;
using System.Text;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Common.CommunicationTools
{
    /// <summary>
    /// One event channel (by its event id) of an instrument's communication.
    /// </summary>
    public class CommunicationHelper
    {
        private readonly int eventId;
        private readonly IStandardCommunication communication;

        public CommunicationHelper(int eventId, IStandardCommunication communication)
        {
            this.eventId = eventId;
            this.communication = communication;
        }

        public void SetEventReceiver(EventReceiverDelegate eventReceiver)
        {
            communication.SetEventReceiver(eventId, eventReceiver);
        }
    }
}

namespace ZALNERO.Common.StandardCommunication.Tools
{
    using ZALNERO.Common.CommunicationTools;

    public static class LoggerManager
    {
        public static TraceLogger CreateTraceLogger(string name, CommunicationHelper helper)
        {
            return new TraceLogger(name, helper);
        }
    }

    /// <summary>
    /// Writes the text that the instrument sends on the helper's channel to the trace, prefixed
    /// with the logger's name, while EnableLogging is set.
    /// </summary>
    public class TraceLogger
    {
        private readonly string name;

        public TraceLogger(string name, CommunicationHelper helper)
        {
            this.name = name;
            helper.SetEventReceiver(OnTraceEvent);
        }

        public bool EnableLogging { get; set; }

        private void OnTraceEvent(int id, Parameters parameters, Stream additionalData, long additionalDataLength)
        {
            if (!EnableLogging || additionalData == null)
            {
                return;
            }

            using (var reader = new StreamReader(additionalData, Encoding.UTF8, false, 1024, true))
            {
                Trace.WriteLine(name + reader.ReadToEnd());
            }
        }
    }
}
