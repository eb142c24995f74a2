using System;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Communication;

/// <summary>
/// Sends messages to an instrument and reports the messages it receives.
/// </summary>
public interface IMessageChannel : IDisposable
{
    event Action<IMessage> MessageReceivedEvent;

    /// <summary>
    /// Raised whenever data goes in or out.
    /// </summary>
    event Action IoActivityEvent;

    /// <summary>
    /// Raised once when the connection fails; the channel sends and receives nothing after it.
    /// </summary>
    event Action CommunicationErrorEvent;

    void SendMessage(IMessage message);
}
