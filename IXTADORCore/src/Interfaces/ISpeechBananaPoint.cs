/*
 * Serializable point on the speech banana, given as an intensity and a frequency.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface ISpeechBananaPoint : ISerializable
    {
        Decibel Intensity { get; }
        Hertz Frequency { get; }
    }
}
