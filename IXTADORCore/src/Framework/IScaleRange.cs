/*
 * A numeric range with settable minimum and maximum bounds.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IScaleRange
    {
        double Minimum { get; set; }
        double Maximum { get; set; }
    }
}
