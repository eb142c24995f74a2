/*
 * A Test session entity that also holds an alternative Guid and Guid references to separate
 * audiometry, tympanometry and OAE screener sessions.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public interface ISuiteSession : ISession<Test>, IEntity
    {
        Guid AlternativeId { get; set; }
        Guid AudiometrySessionId { get; set; }
        Guid TympanometrySessionId { get; set; }
        Guid OaeScreenerSessionId { get; set; }
    }
}
