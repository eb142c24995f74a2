/*
 * Describes a line style as a thickness and a dash pattern string.
 */
namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class LineDescription
    {
        public int Thickness { get; set; }
        public string DashArray { get; set; }
    }
}
