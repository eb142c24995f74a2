namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;

    /// <summary>
    /// One part of a merged session: the session chosen for a kind of test, and that kind.
    /// </summary>
    public class MergeSession
    {
        public Session SelectedSession { get; set; }

        public Type SelectedTestType { get; set; }

        /// <summary>
        /// The tests of the selected kind in the selected session.
        /// </summary>
        public IEnumerable<Test> GetTestToBeMerged()
        {
            return SelectedSession.Tests.Where(test => SelectedTestType.IsInstanceOfType(test)).ToList();
        }
    }
}
