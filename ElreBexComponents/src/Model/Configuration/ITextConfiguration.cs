/*
 * Holds one read-write string, the text of a text component.
 */
namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface ITextConfiguration
    {
        string Text
        {
            get;
            set;
        }
    }
}
