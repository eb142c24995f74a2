/*
 * Pairs an ApprovalBlockOptions set with a horizontal alignment, both read-write, as the settings
 * for an approval block.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IApprovalBlockConfiguration
    {
        ApprovalBlockOptions ApprovalBlockOptions
        {
            get;
            set;
        }

        HAlignment HorizontalAlignment
        {
            get;
            set;
        }
    }
}
