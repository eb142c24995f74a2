using ValbeLia.ObdeVo.Repositories;

namespace ValbeLia.ObdeVo.Interfaces
{
    /// <summary>
    /// A report component view model that can be locked.
    /// </summary>
    public interface ILockableReportComponentViewModel : IReportComponentViewModel
    {
        void Lock();
    }
}
