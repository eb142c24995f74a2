/*
 * Holds an ordered list of tests of one Test subtype, together with an optional session id,
 * patient demographics and session info. A battery is built either by copying another battery,
 * which shares the same test objects and references, or by taking a supplied sequence with nulls
 * dropped. Refresh merges the battery's tests into an outside list, replacing entries of the same
 * subtype, and ReplaceTests refills the battery from a sequence, keeping only elements of its own
 * subtype.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    public class TestBattery<TTest> : ITestBattery
        where TTest : Test
    {
        private readonly List<TTest> tests;

        public TestBattery(TestBattery<TTest> other)
        {
            tests = new List<TTest>();
            // A null other gives an empty battery with Guid.Empty and null demographics and
            // session info.
            if (other == null) return;

            tests.AddRange(other.tests);
            SessionId = other.SessionId;
            PatientDemographics = other.PatientDemographics;
            SessionInfo = other.SessionInfo;
        }

        public TestBattery(IEnumerable<TTest> tests, ISessionInfo sessionInfo = null,
            IPatientDemographics patientDemographics = null,
            Guid sessionId = new Guid())
        {
            this.tests = new List<TTest>();
            // A null tests sequence returns before the other arguments are stored, so they are
            // ignored in that case.
            if (tests == null) return;
            foreach (var test in tests.Where(test => test != null))
            {
                this.tests.Add(test);
            }

            PatientDemographics = patientDemographics;
            SessionId = sessionId;
            SessionInfo = sessionInfo;
        }

        public Guid SessionId { get; private set; }

        public IPatientDemographics PatientDemographics { get; private set; }

        public ISessionInfo SessionInfo { get; private set; }

        public bool Refresh(List<Test> toRefresh)
        {
            // Returns false and leaves the list untouched when the list is null or this battery
            // has no tests.
            if (toRefresh == null || !tests.Any()) return false;

            // The matches are copied to a new list first, because removing from toRefresh while
            // enumerating it would throw. Example: a list [A1, B1] with a battery of type A
            // holding [A2] becomes [B1, A2].
            foreach (var test in new List<TTest>(toRefresh.OfType<TTest>()))
            {
                toRefresh.Remove(test);
            }

            toRefresh.AddRange(tests);
            return true;
        }

        public void ReplaceTests(IEnumerable<Test> newTests)
        {
            // Clearing happens first, so a null argument leaves the battery empty. Elements that
            // are not TTest are dropped without notice.
            tests.Clear();
            if (newTests == null) return;
            tests.AddRange(newTests.OfType<TTest>());
        }

        public IEnumerator<Test> GetEnumerator() { return tests.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        ITestBattery ITestBattery.Clone() { return Clone(); }

        /// <summary>
        /// The clone gets a new list that holds the same test objects.
        /// </summary>
        public TestBattery<TTest> Clone() { return new TestBattery<TTest>(this); }

        public override string ToString()
        {
            return $"A test battery containing {tests.Count} tests.";
        }
    }
}
