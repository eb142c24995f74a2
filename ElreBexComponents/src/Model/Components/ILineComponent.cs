/*
 * Gives read-only access to a component's LineConfiguration, with no setter to replace it.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface ILineComponent
    {
        LineConfiguration Configuration
        {
            get;
        }
    }
}
