/*
 * Exposes a component's ApprovalBlockConfiguration read-only, so callers can read it but not
 * replace it.
 */
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Model.Components
{
    public interface IApprovalBlockComponent
    {
        ApprovalBlockConfiguration Configuration
        {
            get;
        }
    }
}
