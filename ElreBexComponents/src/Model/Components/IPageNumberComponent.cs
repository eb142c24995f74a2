/*
 * Gives read-only access to a component's PageNumberConfiguration, with no setter to replace it.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface IPageNumberComponent
    {
        PageNumberConfiguration Configuration
        {
            get;
        }
    }
}
