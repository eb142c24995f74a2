/*
 * Same shape as IDateTimeConfiguration: one read-write DateTimeFormat named DateTimeOptions.
 */
namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface ISessionDateTimeConfiguration
    {
        DateTimeFormat DateTimeOptions
        {
            get;
            set;
        }
    }
}
