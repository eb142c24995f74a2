namespace ValbeLia.IxtadorCore.Domain.Communication
{
    /// <summary>
    /// Send requests to a device (currently an RS-232).
    /// </summary>
    public interface ITransmit
    {
        /// <summary>
        /// Sends a message to a device.
        /// </summary>
        /// <param name="message">The message to send.</param>
        void SendMessage(string message);
    }
}
