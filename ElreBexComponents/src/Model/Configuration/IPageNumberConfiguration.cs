/*
 * Holds one read-write PageNumberFormat for page number display.
 */
namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IPageNumberConfiguration
    {
        PageNumberFormat PageNumberFormat
        {
            get;
            set;
        }
    }
}
