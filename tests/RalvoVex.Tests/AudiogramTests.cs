/*
 * Every test starts from NewSession: a Session with an empty low-frequency sound audiometry test
 * and a Spirit II block holding the sample pure-tone test and three pure-tone averages. The tests
 * then read that data back through the session's masking grid, the per-ear PTA view models and the
 * fine resolution views. The masking levels asserted come from the sample's tone points, the
 * averages from the PtaData entries added here.
 */
using System.Linq;
using EvnoVik;
using Ixtador.Audiogram.Tests;
using TestSupport;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;
using Xunit;
using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;

namespace RalvoVex.Tests
{
    /// <summary>
    /// The audiogram of a session holding an audiometer's pure-tone test (Ixtador.Audiogram.Tests' sample: both ears
    /// masked at 1000 Hz, the left ear's bone masked at 1000 and 2000 Hz) and its averages.
    /// </summary>
    public class AudiogramTests
    {
        /// <summary>
        /// Registers the Mono WPF types once, before any test of this class runs.
        /// </summary>
        static AudiogramTests() => MonoWpfTypes.Register();

        private static Session NewSession()
        {
            var pureToneData = new PureToneData();
            pureToneData.PureToneTest.Add(PureToneSample.LoadTest());
            // Right air 21.7, left bone unmasked 27.4 and left bone masked 33.5; the right ear
            // gets no bone average.
            pureToneData.PTAs.Add(new PtaData { EarSide = EarSide.Right, StimulusSignalOutput = SignalOutputTypeDevice.AirConductor, PtaValue = 21.7 });
            pureToneData.PTAs.Add(new PtaData { EarSide = EarSide.Left, StimulusSignalOutput = SignalOutputTypeDevice.BoneWithoutMasking, PtaValue = 27.4 });
            pureToneData.PTAs.Add(new PtaData { EarSide = EarSide.Left, StimulusSignalOutput = SignalOutputTypeDevice.BoneWithMasking, PtaValue = 33.5 });
            var session = new Session();
            session.Add(new SuiteSoundAudiometry(TestType.PureToneLowFrequency));
            session.SpiritIIAudData = new SpiritIIAudData { DeviceAudSession = new AudSession { AudData = new AudSessionAudData { PureToneData = pureToneData } } };
            return session;
        }

        [Fact]
        public void BothEarsMaskingReachesTheAudiogramsMaskingGrid()
        {
            var session = NewSession();

            var right = session.GetMaskingData(Ear.Right, AudiogramFormat.StandardFrequency);
            var left = session.GetMaskingData(Ear.Left, AudiogramFormat.StandardFrequency);
            Assert.Equal(50, right.Single(v => v.LogicalFrequency == 1000).AcMaskingLevel);
            Assert.Equal(new int?[] { 70, 40 }, new[] { left.Single(v => v.LogicalFrequency == 1000).AcMaskingLevel, left.Single(v => v.LogicalFrequency == 1000).BcMaskingLevel });
            Assert.Equal(45, left.Single(v => v.LogicalFrequency == 2000).BcMaskingLevel);
        }

        [Fact]
        public void EachEarShowsItsRoundedAverageAndAMaskedBoneAverageWins()
        {
            var sessionHolder = new PrincipalHolder<Session>(NewSession());
            var configuration = new AudiogramConfiguration();

            var right = new PtaSiiViewModel(Ear.Right, configuration, sessionHolder, false);
            var left = new PtaSiiViewModel(Ear.Left, configuration, sessionHolder, false);

            // 21.7 is rounded to a whole dB; the right ear has no bone entry, so its bone average
            // is null or empty.
            Assert.Equal("22 dB", right.AirTestPureToneAverage);
            Assert.Equal(string.Empty, right.BoneTestPureToneAverage ?? string.Empty);
            // The left ear has both bone averages, and the masked 33.5 is shown rounded as 34 dB
            // instead of the unmasked 27.4.
            Assert.Equal("34 dB", left.BoneTestPureToneAverage);
        }

        [Fact]
        public void TheFineResolutionTablesKeepTheirPointsWhenTheSessionIsShownAgain()
        {
            var view = new FineResolutionEarViewModel(new PrincipalHolder<Session>(NewSession()), Ear.Right);
            var points = view.Table1ViewModel.FineResolutionList.Count;

            // The same session shown again; both tables must still hold as many points as table 1
            // held before.
            view.Refresh();

            Assert.NotEqual(0, points);
            Assert.Equal(new[] { points, points }, new[] { view.Table1ViewModel.FineResolutionList.Count, view.Table2ViewModel.FineResolutionList.Count });
        }

        [Fact]
        public void AFineResolutionRowShowsTheHearingAidOrImplantItsPointWasMeasuredWith()
        {
            var point = PureToneSample.LoadTest().AudTonePoint.First();
            point.Wrapper.Condition.HearingCondition = HearingConditionDevice.Aided;
            // Read before the condition changes: each data point takes its assist from the
            // condition when it is built.
            var aided = new FineResolutionDataPoint(point, null).Assist;
            point.Wrapper.Condition.HearingCondition = HearingConditionDevice.CochlearImplant;

            Assert.Equal(new[] { Assist.HearingAid, Assist.CochlearImplant }, new[] { aided, new FineResolutionDataPoint(point, null).Assist });
        }
    }
}
