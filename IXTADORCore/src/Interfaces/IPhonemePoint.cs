/*
 * Serializable point that places a named phoneme at an intensity in decibels and a frequency in
 * hertz.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface IPhonemePoint : ISerializable
    {
        string Phoneme { get; }
        Decibel Intensity { get; }
        Hertz Frequency { get; }
    }
}
