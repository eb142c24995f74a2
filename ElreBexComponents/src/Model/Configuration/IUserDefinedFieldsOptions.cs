/*
 * Four numbered user-defined fields, Field1 to Field4, each a read-write OrderedOption; a fifth
 * field would need a new member here.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IUserDefinedFieldsOptions
    {
        OrderedOption Field1
        {
            get;
            set;
        }

        OrderedOption Field2
        {
            get;
            set;
        }

        OrderedOption Field3
        {
            get;
            set;
        }

        OrderedOption Field4
        {
            get;
            set;
        }
    }
}
