/*
 * Extension helpers that find tests in a collection by runtime type and map a test to a
 * TestFamily. ByType is the base filter: it copies the elements of the requested type into a new
 * list. The Find overloads and FindHearingLevelTest search the list that ByType returns.
 * IdentifySpecifiedOrPreferredTestFamily uses a session in two ways: it searches the session for a
 * test when none is given, and it picks a family from the exact types of the session's tests.
 * GetTestFamily classifies from the test's own type alone and returns null when no type matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Util
{
    /// <summary>
    /// Common utilities that provide some freedom from hand-stitching together queries.
    /// </summary>
    public static class TestUtil
    {
        /// <summary>
        /// This returns the first SoundAudiometry that matches the test type, ear, conduction
        /// medium and the HearingLevel purpose. List.Find yields null when no element matches.
        /// </summary>
        public static ValbeLia.GaldaLin.Domain.ModelEntities.SoundAudiometry FindHearingLevelTest(
            this IEnumerable<Test> tests, TestType testType, ConductionType conductionType, Ear ear)
        {
            if (tests == null)
            {
                return null;
            }

            return
                tests.ByType<ValbeLia.GaldaLin.Domain.ModelEntities.SoundAudiometry>()
                     .Find(
                         x =>
                         Equals(x.TestType, testType) &&
                         Equals(x.Ear, ear) &&
                         Equals(x.Purpose, MeasurementType.HearingLevel) &&
                         Equals(x.TransmissionMedium, conductionType));
        }

        /// <summary>
        /// Ear and conduction are not checked, so the result is the first hearing-level test of
        /// that type in collection order, whichever ear it belongs to.
        /// </summary>
        public static ValbeLia.GaldaLin.Domain.ModelEntities.SoundAudiometry FindHearingLevelTest(
            this IEnumerable<Test> tests, TestType testType)
        {
            if (tests == null)
            {
                return null;
            }

            return
                tests.ByType<ValbeLia.GaldaLin.Domain.ModelEntities.SoundAudiometry>()
                     .Find(
                         x =>
                         Equals(x.TestType, testType) && Equals(x.Purpose, MeasurementType.HearingLevel));
        }

        /// <summary>
        /// A null collection, a null predicate or no test of type TType each give default(TType).
        /// That is null for reference types.
        /// </summary>
        public static TType Find<TType>(this IEnumerable<ITest> tests, Predicate<TType> match)
        {
            if (tests == null)
            {
                return default(TType);
            }

            if (match == null)
            {
                return default(TType);
            }

            // ByType never returns null, so checking Count is enough.
            List<TType> matcheable = tests.ByType<TType>();
            if (matcheable.Count != 0)
            {
                return matcheable.Find(match);
            }

            return default(TType);
        }

        /// <summary>
        /// There is no null check here because ByType turns a null collection into an empty list,
        /// which leads to default(TType).
        /// </summary>
        public static TType Find<TType>(this IEnumerable<ITest> tests)
        {
            List<TType> matcheable = tests.ByType<TType>();

            if (matcheable.Count != 0)
            {
                return matcheable.First();
            }

            return default(TType);
        }

        /// <summary>
        /// A new list is built on every call, so callers may change it without touching the source.
        /// OfType drops nulls and elements of any other type.
        /// </summary>
        public static List<TType> ByType<TType>(this IEnumerable<ITest> tests)
        {
            List<TType> matcheable = new List<TType>();
            if (tests == null)
            {
                return matcheable;
            }

            matcheable.AddRange(tests.OfType<TType>());
            return matcheable;
        }

        public static TestFamily IdentifySpecifiedOrPreferredTestFamily(this Test test, Session session)
        {
            // With neither a test nor a session there is nothing to inspect, so the result falls
            // back to Audiometry.
            if (test == null)
            {
                if (session == null)
                {
                    return TestFamily.Audiometry;
                }

                // Preferences by test type:
                //   Pure tone
                //   Speech
                //   Tympanometry
                //   Otoscopy
                //   OAE
                test = session.FindTest<ValbeLia.GaldaLin.Domain.ModelEntities.Audiometry>(null);
                if (test == null)
                {
                    test = session.FindTest<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.Tympanometry>(null);
                    if (test == null)
                    {
                        test = session.FindTest<ValbeLia.IxtadorOtoscopy.Domain.ModelEntities.Otoscopy>(null);
                        if (test == null)
                        {
                            test = session.FindTest<ValbeLia.IxtadorOAEScreener.ModelEntity.OAEScreenerTest>(null);
                        }
                    }
                }
            }

            // When a test was given, its own type decides the branch. The session's tests only
            // refine the tympanometry and OAE cases.
            if (test is IAudiometry)
            {
                return TestFamily.Audiometry;
            }

            if (test is ITympanometry)
            {
                // GetType equality matches only these exact classes, not their subclasses. For
                // example, a session holding only a WideBandTympanometry fails this check and
                // returns WideBand below.
                if (session.Tests.Any(t => t.GetType() == typeof (ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry) ||
                                           t.GetType() == typeof (ValbeLia.IxtadorTympanometry.Domain.ModelEntities.ScreeningTympanometry) ||
                                           t.GetType() == typeof (ValbeLia.IxtadorTympanometry.Domain.ModelEntities.EtfIntactTympanometry) ||
                                           t.GetType() == typeof (ValbeLia.IxtadorTympanometry.Domain.ModelEntities.EtfPerforatedTympanometry) ||
                                           t.GetType() == typeof (ValbeLia.IxtadorTympanometry.Domain.ModelEntities.EtfPatulousTympanometry)))
                {
                    return TestFamily.Tympanometry;
                }

                if (session.Tests.Any(t => t.GetType() == typeof (ValbeLia.IxtadorTympanometry.Domain.ModelEntities.WideBandTympanometry)))
                {
                    return TestFamily.WideBand;
                }

                if (session.Tests.Any(t => t.GetType() == typeof (ValbeLia.IxtadorTympanometry.Domain.ModelEntities.MultiHzTympanometry)))
                {
                    return TestFamily.MultiHz;
                }

                // This is reached when the session holds none of the listed tympanometry classes.
                return TestFamily.Reflex;
            }

            if (test is ValbeLia.IxtadorOtoscopy.Domain.Model.IOtoscopy)
            {
                return TestFamily.Otoscopy;
            }

            if (test is ValbeLia.IxtadorOAEScreener.Model.IOAEScreenerTest)
            {
                // OAE is returned only if the session holds an exact TeTest or DpTest. Otherwise
                // control falls through to Audiometry.
                if (session.Tests.Any(t => t.GetType() == typeof (ValbeLia.IxtadorOAEScreener.ModelEntity.TeTest) ||
                                           t.GetType() == typeof (ValbeLia.IxtadorOAEScreener.ModelEntity.DpTest)))
                {
                    return TestFamily.OAE;
                }
            }

            // This covers unknown test types, an OAE test without a TE or DP test in the session,
            // and a session with none of the searched types.
            return TestFamily.Audiometry;
        }

        /// <summary>
        /// Unlike IdentifySpecifiedOrPreferredTestFamily, this needs no session and returns null
        /// for a null or unrecognised test instead of defaulting to Audiometry.
        /// </summary>
        public static TestFamily GetTestFamily(Test test)
        {
            if (test == null)
            {
                return null;
            }

            if (test is IAudiometry)
            {
                return TestFamily.Audiometry;
            }

            // The specific tympanometry classes are tested before the ITympanometry interface, so
            // a test matching both gets the more specific family.
            if (test is ValbeLia.IxtadorTympanometry.Domain.ModelEntities.MultiHzTympanometry)
            {
                return TestFamily.MultiHz;
            }

            if (test is ValbeLia.IxtadorOAEScreener.ModelEntity.OAEScreenerTest)
            {
                return TestFamily.OAE;
            }

            if (test is ValbeLia.IxtadorOtoscopy.Domain.ModelEntities.Otoscopy)
            {
                return TestFamily.Otoscopy;
            }

            if (test is ValbeLia.IxtadorTympanometry.Domain.ModelEntities.ReflexTympanometry)
            {
                return TestFamily.Reflex;
            }

            if (test is ValbeLia.IxtadorTympanometry.Domain.ModelEntities.WideBandTympanometry)
            {
                return TestFamily.WideBand;
            }

            if (test is ITympanometry)
            {
                return TestFamily.Tympanometry;
            }

            return null;
        }
    }
}
