/*
 * Declares an enumerable group of tests tied to one session, patient and session info, with
 * refresh, wholesale replacement and cloning.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public interface ITestBattery : IEnumerable<Test>
    {
        Guid SessionId { get; }
        IPatientDemographics PatientDemographics { get; }
        ISessionInfo SessionInfo { get; }
        bool Refresh(List<Test> toRefresh);
        void ReplaceTests(IEnumerable<Test> newTests);

        ITestBattery Clone();
    }
}
