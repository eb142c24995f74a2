/*
 * A string key and value for one latency argument.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public interface ILatencyArgument
    {
        string Key { get; set; }
        string Value { get; set; }
    }
}
