using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Communication;

/// <summary>
/// A message sent as its bare text, without the record framing, such as an acknowledgement.
/// </summary>
public class AdHocMessage : IMessage, IEncodable
{
    private readonly string text;

    public AdHocMessage(string text)
    {
        this.text = text;
    }

    public void Encode(TextWriter textWriter) => textWriter?.Write(text);

    public override string ToString() => text;
}
