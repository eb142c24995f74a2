/*
 * Lists the two kinds of latency measurement.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public enum LatencyMeasurementType
    {
        TympStar,
        Norris,
    }
}
