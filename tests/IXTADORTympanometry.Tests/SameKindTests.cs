/*
 * Checks the IsSameKind rule on tympanometry tests. A wide-band standard test is expected to match
 * another only when the type, ear, probe tone and device-test GUID all agree. Stored wide-band and
 * multi-Hz tests are written once with Stored.Write and rebuilt twice with Stored.Read, so two
 * distinct objects with equal content are compared rather than one object with itself. Multi-Hz
 * reads go through Stored.SuiteFactory, which maps the element names a multi-Hz test stores its
 * saved runs under.
 */
using System;
using System.Collections.ObjectModel;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Xunit;

namespace IXTADORTympanometry.Tests
{
    /// <summary>
    /// The rule a session uses to find the test a new one replaces (IsSameKind).
    /// </summary>
    public class SameKindTests
    {
        /// <summary>
        /// The static constructor runs once, before the first test of the class creates an
        /// instance, so the registration precedes any model object built here.
        /// </summary>
        static SameKindTests() => MonoWpfTypes.Register();

        [Fact]
        public void WideBandStandardTestsAreTheSameKindForOneEarToneAndDeviceTest()
        {
            var device = Guid.NewGuid();
            // Only the three compared inputs vary, so each assertion below changes exactly one of
            // them against first.
            Func<Ear, ProbeTone, Guid, WideBandStandardTympanometry> test =
                (ear, tone, guid) => new WideBandStandardTympanometry { Ear = ear, ProbeTone = tone, DeviceTestGuid = guid };
            var first = test(Ear.Right, ProbeTone.Hz678, device);

            Assert.True(first.IsSameKind(test(Ear.Right, ProbeTone.Hz678, device)));
            // Ear and tone agree and only the GUID is fresh, so the device test alone separates
            // the two.
            Assert.False(first.IsSameKind(test(Ear.Right, ProbeTone.Hz678, Guid.NewGuid())));
            Assert.False(first.IsSameKind(test(Ear.Left, ProbeTone.Hz678, device)));
            Assert.False(first.IsSameKind(test(Ear.Right, ProbeTone.Hz1000, device)));
            // A diagnostic test with the same ear and tone is still a different kind.
            Assert.False(first.IsSameKind(new DiagnosticTympanometry { Ear = Ear.Right, ProbeTone = ProbeTone.Hz678 }));
        }

        [Fact]
        public void TwoReadsOfAStoredWideBandTestWithoutStandardTracesAreTheSameKind()
        {
            // The single absorbance tab carries a pressure value but there are no standard traces,
            // which is the case the test name covers.
            var userTab = new WBUserTab { WideBandSubTestType = WideBandSubTestType.Absorbance, WBAbsData = new WBAbsData { Pressure = -20 } };
            var stored = Stored.Write(new WideBandTympanometry { WBUserTabs = new ObservableCollection<WBUserTab> { userTab } });

            Assert.True(Stored.Read<WideBandTympanometry>(stored).IsSameKind(Stored.Read<WideBandTympanometry>(stored)));
        }

        [Fact]
        public void TwoReadsOfAStoredMultiHzTestWithoutSavedRunsAreTheSameKind()
        {
            // The saved-run list is empty but not null.
            var stored = Stored.Write(new MultiHzTympanometry { SavedTympanometries = new ObservableCollection<MultiHzStandardTympanometry>() });

            Assert.True(Stored.Read<MultiHzTympanometry>(stored, Stored.SuiteFactory).IsSameKind(Stored.Read<MultiHzTympanometry>(stored, Stored.SuiteFactory)));
        }

        [Fact]
        public void TwoReadsOfAStoredMultiHzTestWithOneSavedRunAreTheSameKind()
        {
            // The one saved run has the same ear as its parent; a single 226 Hz run is the
            // smallest non-empty case.
            var saved = new MultiHzStandardTympanometry { Ear = Ear.Right, MultiHzProbeTone = MultiHzProbeTone.Hz226 };
            var stored = Stored.Write(new MultiHzTympanometry { Ear = Ear.Right, SavedTympanometries = new ObservableCollection<MultiHzStandardTympanometry> { saved } });

            Assert.True(Stored.Read<MultiHzTympanometry>(stored, Stored.SuiteFactory).IsSameKind(Stored.Read<MultiHzTympanometry>(stored, Stored.SuiteFactory)));
        }
    }
}
