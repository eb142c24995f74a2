/*
 * Tests the pure-tone queries and calculators against SessionSample. It checks the stored PTA and
 * SII values, the fallbacks when points are missing or unusable, how curves are named and grouped,
 * and how sound-field points are processed. Several tests change one pure-tone test of a freshly
 * loaded session before calculating, so each works on its own copy of the sample. double.MinValue
 * is what a calculator returns when it cannot produce a value.
 */
using System.Linq;
using EvnoVik.ModelData.PureTone;
using EvnoVik.Queries;
using Xunit;

namespace EvnoVik.Tests
{
    public class QueryAndCalculatorTests
    {
        [Fact]
        public void UpdatePtaSiiStoresTheValuesTheRulesGive()
        {
            var session = SessionSample.LoadSession();
            var ptData = session.AudData.PureToneData;

            // UpdatePtaSii writes its results into ptData.PTAs and ptData.SIIs. The Get methods
            // below read them back per ear.
            QueryComponent.UpdatePtaSii(ptData, session.AudSettings, true);

            // Right: the masked 55 dB at 2000 Hz replaces the unmasked 40 dB, (20 + 30 + 55) / 3.
            Assert.Equal(35, QueryComponent.GetACPta(ptData.PTAs, EarSide.Right).PtaValue);
            // Left: 2000 Hz was not measured, so no air PTA; bone (mastoid) 10, 20, 30.
            Assert.Null(QueryComponent.GetACPta(ptData.PTAs, EarSide.Left));
            Assert.Equal(20, QueryComponent.GetBCPta(ptData.PTAs, EarSide.Left, true).PtaValue);
            Assert.Equal(0.4085, QueryComponent.GetSiiData(ptData.SIIs, EarSide.Right).SiiValue);
            // Left: the missing 2000 Hz is the rounded mean of 1000 and 4000 Hz (30 and 45 give 38).
            Assert.Equal(0.5503, QueryComponent.GetSiiData(ptData.SIIs, EarSide.Left).SiiValue);
        }

        [Fact]
        public void PtaNeedsEveryFrequencyAndSiiAtLeastFive()
        {
            var test = SessionSample.LoadSession().AudData.PureToneData.PureToneTest[0];
            var fourFrequencies = new[] { 250, 500, 1000, 4000 };
            // Removing the left air points outside these four frequencies leaves no left air point
            // at 2000 Hz.
            test.AudTonePoint.RemoveAll(p => p.Wrapper.Condition.EarSide == EarSide.Left && p.IsACConduction && !fourFrequencies.Contains(p.StimulusFrequency));

            // The arguments are the air frequencies and their weights, then the bone frequencies
            // and their weights. Only 500 and 1000 Hz count for the air PTA here.
            var pta = new PTACalculator(test, new[] { 500, 1000 }, new[] { 1.0, 3.0 }.ToList(), new[] { 500 }, new[] { 1.0 }.ToList(), true);
            // Weighted: (15 * 1 + 30 * 3) / 4.
            Assert.Equal(26.25, pta.CalculateACPTA(EarSide.Left));
            // 2000 Hz has no left air point left, so the PTA cannot be formed and double.MinValue
            // comes back.
            Assert.Equal(double.MinValue, new PTACalculator(test, new[] { 500, 2000 }, new[] { 1.0, 1.0 }.ToList(), new[] { 500 }, new[] { 1.0 }.ToList(), true).CalculateACPTA(EarSide.Left));
            // Only four left air frequencies remain, one short of the five that the SII needs.
            Assert.Equal(double.MinValue, new SIICalculator(test).CalculateSII(EarSide.Left));
        }

        [Fact]
        public void PtaFallsBackToSoundFieldWhenNoAirPointIsUsable()
        {
            var test = SessionSample.LoadSession().AudData.PureToneData.PureToneTest[0];
            // Every right air point is marked NoResponse, so no air point is usable and the
            // calculator has to turn to sound field.
            foreach (var point in test.AudTonePoint.Where(p => p.Wrapper.Condition.EarSide == EarSide.Right && p.IsACConduction))
                point.TonePointStatus = PointStatus.NoResponse;

            // The sound-field point heard with the non-test ear occluded: 40 dB at 1000 Hz.
            Assert.Equal(40, new PTACalculator(test, new[] { 1000 }, new[] { 1.0 }.ToList(), new[] { 1000 }, new[] { 1.0 }.ToList(), true).CalculateACPTA(EarSide.Right));
        }

        [Fact]
        public void NamedCurvesFollowTheCohabitRule()
        {
            var test = SessionSample.LoadSession().AudData.PureToneData.PureToneTest[0];

            // With the cohabit flag set, the right ear's curves are grouped under ACCoexist and
            // FFCoexist only. The seven air points stay in creation order 0 to 6.
            var cohabit = test.GetNamedCurveDictionaryForTestForConverter(EarSide.Right, 125, 8000, false, true);
            Assert.Equal(new[] { "ACCoexist", "FFCoexist" }, cohabit.Keys.OrderBy(k => k));
            Assert.Equal(Enumerable.Range(0, 7), cohabit["ACCoexist"].Select(p => p.CreationIndex));

            // Without the flag, the same seven air points split into six unmasked ones and the one
            // masked point at 2000 Hz.
            var apart = test.GetNamedCurveDictionaryForTestForConverter(EarSide.Right, 125, 8000, false, false);
            Assert.Equal(6, apart["ACUnmasked"].Count);
            Assert.Equal(2000, apart["ACFMasked"].Single().StimulusFrequency);
        }

        [Fact]
        public void CurvesOfAnMclTestBuildWhenATypeHasOnlyBilateralPoints()
        {
            var session = Client.Deserialize(SessionSample.Xml).Sessions.AudSession[0];
            var test = session.AudData.PureToneData.PureToneTest[0];
            // The type is switched to MCL, and every condition except right sound field and left
            // air is marked bilateral. CreateAudiogramPointFromTonePoint then builds the points
            // again from those conditions.
            test.TestType = AudTestType.MCL;
            foreach (var condition in test.AudMeasurementConditions.Where(c => c.GUID != "c-r-ff" && c.GUID != "c-l-ac"))
                condition.DualChannelBilateralStimulus = true;
            PureToneData.CreateAudiogramPointFromTonePoint(session.AudData.PureToneData, session.DeviceInfo);

            // Right air and left bone are presented bilaterally, so those ears hold no monaural points of those types.
            Assert.Equal(7, QueryComponent.GetStdHzNameCurveDictionaryForTest(test, EarSide.Right, 125, 8000, true)["ACCoexist"].Count);
            Assert.Equal(3, QueryComponent.GetStdHzNameCurveDictionaryForTest(test, EarSide.Left, 125, 8000, true)["BCBilateral"].Count);
            // The three bilateral bone points appear whichever way the last flag is set.
            Assert.Equal(3, QueryComponent.GetStdHzNameCurveDictionaryForTest(test, EarSide.Left, 125, 8000, false)["BCBilateral"].Count);
        }

        [Fact]
        public void ProcessSFPointDropsBlackSoundFieldPointsAndResetsNonTestEarStatus()
        {
            var session = SessionSample.LoadSession();

            // After processing, the right sound-field condition keeps only its 1000 Hz point, and
            // that point's status is reset to Normal.
            QueryComponent.ProcessSFPoint(session);

            var ffPoints = session.AudData.PureToneData.PureToneTest[0].AudTonePoint.Where(p => p.AudMeasConditionGUID == "c-r-ff").ToList();
            var kept = Assert.Single(ffPoints);
            Assert.Equal(1000, kept.StimulusFrequency);
            Assert.Equal(PointStatus.Normal, kept.TonePointStatus);
        }
    }
}
