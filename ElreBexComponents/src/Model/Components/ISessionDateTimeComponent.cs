/*
 * Gives read-only access to a component's SessionDateTimeConfiguration, with no setter to replace
 * it.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface ISessionDateTimeComponent
    {
        SessionDateTimeConfiguration Configuration
        {
            get;
        }
    }
}
