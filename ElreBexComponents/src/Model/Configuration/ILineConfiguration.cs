/*
 * Line styling: a color held as a string, an integer thickness, and double dash and gap lengths
 * for the stroke pattern.
 */
namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface ILineConfiguration
    {
        string Color
        {
            get;
            set;
        }

        int Thickness
        {
            get;
            set;
        }

        double StrokeDashLength
        {
            get;
            set;
        }

        double StrokeGapLength
        {
            get;
            set;
        }
    }
}
