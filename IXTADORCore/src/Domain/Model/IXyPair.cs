/*
 * Declares a settable point with X and Y coordinates plus a phase value.
 */
namespace ValbeLia.IxtadorCore.Domain.Model
{
    public interface IXyPair
    {
        double X { get; set; }
        double Y { get; set; }

        double Phase { get; set; }
    }
}
