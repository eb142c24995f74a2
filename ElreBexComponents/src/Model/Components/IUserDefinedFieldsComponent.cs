/*
 * Read-only access to a UserDefinedFieldsConfiguration; UserDefinedFieldsComponent and its private
 * Initializer implement it.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface IUserDefinedFieldsComponent
    {
        UserDefinedFieldsConfiguration Configuration
        {
            get;
        }
    }
}
