/*
 * A report component view model that can also be locked.
 */
using ValbeLia.IxtadorCore.Repositories;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface ILockableReportComponentViewModel : IReportComponentViewModel
    {
        void Lock();
    }
}
