using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Interfaces
{
    /// <summary>
    /// One frequency and intensity point of a speech banana area.
    /// </summary>
    public interface ISpeechBananaPoint : ISerializable
    {
        Decibel Intensity { get; }
        Hertz Frequency { get; }
    }
}
