/*
 * Holds one read-write DateTimeFormat, named DateTimeOptions.
 */
namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IDateTimeConfiguration
    {
        DateTimeFormat DateTimeOptions
        {
            get;
            set;
        }
    }
}
