namespace ValbeLia.IxtadorCore.Domain.Communication
{
    /// <summary>
    /// Receive messages from a device (currently RS-232).
    /// </summary>
    public interface IReceiver
    {
        /// <summary>
        /// Gets the message received from a device.
        /// </summary>
        string Message { get; }
    }
}
