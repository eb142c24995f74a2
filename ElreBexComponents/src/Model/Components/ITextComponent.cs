/*
 * Gives read-only access to a component's TextConfiguration, with no setter to replace it.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface ITextComponent
    {
        TextConfiguration Configuration
        {
            get;
        }
    }
}
