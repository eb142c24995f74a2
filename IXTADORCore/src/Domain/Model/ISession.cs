/*
 * Declares a session holding session-info entries, user-defined fields, a compare flag and device
 * audiometry data, which can be locked; the generic form adds a typed test list with add, remove
 * and find operations. Single-item Add and Remove return a bool, while the batch forms return
 * nothing.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// Place for session info. 
    /// </summary>
    public interface ISession : IEntity
    {
        DateTime CreationDate { get; set; }

        IEnumerable<ISessionInfo> SessionInfos { get; }

        IEnumerable<UserDefinedFieldData> UserDefinedFields { get; }

        bool IsCompareSession { get; set; }

        /// <summary>
        /// IsLocked is read-only here; Lock is the only way this contract offers to set it.
        /// </summary>
        bool IsLocked { get; }

        SpiritIIAudData SpiritIIAudData { get; set; }

        void Lock();

        bool Add(ISessionInfo sessionInfoToAdd);

        bool Remove(ISessionInfo sessionInfoToRemove);

        T FindSessionInfo<T>(Predicate<T> predicate = null) where T : ISessionInfo;
    }

    public interface ISession<TTest> : ISession, IEntity where TTest : ITest
    {
        IEnumerable<TTest> Tests { get; }

        bool Add(TTest testToAdd);
        void Add(IEnumerable<TTest> testsToAdd);
        bool Remove(TTest test);
        void Remove(IEnumerable<TTest> testsToRemove);

        T FindTest<T>(Predicate<T> predicate = null) where T : TTest;

        List<T> FindTests<T>(Predicate<T> predicate = null) where T : TTest;
    }
}
