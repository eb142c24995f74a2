using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Interfaces
{
    /// <summary>
    /// Upper decibel limit of one hearing-loss category.
    /// </summary>
    public interface IHearingLossBoundary : ISerializable
    {
        HearingLossDegree Category { get; }
        Decibel Maximum { get; }
    }
}
