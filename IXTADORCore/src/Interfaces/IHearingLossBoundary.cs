/*
 * Serializable boundary that pairs a hearing-loss degree with its maximum decibel level.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface IHearingLossBoundary : ISerializable
    {
        HearingLossDegree Category { get; }
        Decibel Maximum { get; }
    }
}
