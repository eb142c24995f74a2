/*
 * Repository contract with one method yielding an enumerable of PredefinedComment entries.
 */
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using System.Collections.Generic;

namespace ValbeLia.IxtadorSuiteCore.Repositories
{
    public interface IPredefinedCommentRepository<TType>
    {
        IEnumerable<PredefinedComment> GetPredefinedCommentList();
    }
}
