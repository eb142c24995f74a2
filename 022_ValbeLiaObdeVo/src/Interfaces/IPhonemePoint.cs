using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Interfaces
{
    /// <summary>
    /// A phoneme placed by frequency and intensity.
    /// </summary>
    public interface IPhonemePoint : ISerializable
    {
        string Phoneme { get; }
        Decibel Intensity { get; }
        Hertz Frequency { get; }
    }
}
