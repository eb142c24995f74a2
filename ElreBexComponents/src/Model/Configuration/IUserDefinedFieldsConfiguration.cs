/*
 * Holds one read-write UserDefinedFieldsOptions set for user-defined fields.
 */
namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IUserDefinedFieldsConfiguration
    {
        UserDefinedFieldsOptions UserDefinedFieldsOptions
        {
            get;
            set;
        }
    }
}
