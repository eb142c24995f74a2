// Stand-in for StandardCommunication.dll, the command/event transport to the instruments (not served).
// Only the members that the project's code calls. The transport itself is the device's business:
// the project's own UsbCommunication implements IStandardCommunication.
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALNERO.Common.StandardCommunication
{
    public delegate void SurpriseRemovedDelegate();

    /// <summary>
    /// Called for an event that the instrument sends: its id, its parameters and the data that
    /// follow them.
    /// </summary>
    public delegate void EventReceiverDelegate(int id, Parameters parameters, Stream additionalData, long additionalDataLength);

    public interface IStandardCommunication
    {
        bool Connected { get; }

        long Serial { get; }

        IList<long> FindDevices();

        bool Connect(long serial);

        void Disconnect();

        void SetEventReceiver(int id, EventReceiverDelegate eventReceiver);

        void SendCommand(int id, ref Parameters parameters, Stream additionalData, int additionalDataLength);

        event SurpriseRemovedDelegate SurpriseRemoved;
    }

    /// <summary>
    /// The parameter block of a command: the values are written one after the other.
    /// </summary>
    public class Parameters
    {
        private readonly List<byte> data = new List<byte>();

        public Parameters()
        {
        }

        /// <summary>The parameters that a frame from the instrument carries.</summary>
        public Parameters(byte[] bytes)
        {
            data.AddRange(bytes);
        }

        public void Write(int value)
        {
            data.AddRange(BitConverter.GetBytes(value));
        }

        /// <summary>The bytes written, in order, as a frame to the instrument carries them.</summary>
        public byte[] ToArray()
        {
            return data.ToArray();
        }
    }

    public class DeviceNotFoundException : Exception
    {
        public DeviceNotFoundException(string message)
            : base(message)
        {
        }
    }
}
