using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

/// <summary>
/// An on/off flag as one character: '0' for off, '1' for on.
/// </summary>
public sealed class OnOffEncoder : OneCharEncoder<OnOff>
{
    public static readonly OnOffEncoder Instance = new OnOffEncoder();

    private OnOffEncoder()
    {
        Add('0', OnOff.Off);
        Add('1', OnOff.On);
    }
}
