/*
 * Gives callers read-only access to a component's DateTimeConfiguration, which they cannot swap.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface IDateTimeComponent
    {
        DateTimeConfiguration Configuration
        {
            get;
        }
    }
}
