namespace ValbeLia.IxtadorCore.Domain.Communication
{
    /// <summary>
    /// A message decoded from, or to be sent to, a device.
    /// </summary>
    public interface IMessage
    {
    }
}
