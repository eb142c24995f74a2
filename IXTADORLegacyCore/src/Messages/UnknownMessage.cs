using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Messages;

/// <summary>
/// A received record of no known type; it keeps the text it came as.
/// </summary>
public class UnknownMessage : IMessage, IEncodable
{
    public UnknownMessage(string encodedMessage)
    {
        EncodedMessage = encodedMessage;
    }

    public string EncodedMessage { get; }

    public void Encode(TextWriter textWriter) => textWriter?.Write(EncodedMessage);

    public override string ToString() => EncodedMessage;
}
