/*
 * Builds suite sessions holding tympanometry tests, wraps them in SessionData and reads what the
 * report block view models expose, often after changing a configuration property once the view
 * model exists. Decay and Tympanogram build tests where only the values under test vary. The
 * checks cover which ear's tests a block shows, where the reflex tables go, how the admittance
 * header is ranked, and empty sub-test headers. They also check that disposing one block leaves
 * another block's event handling alive when both share a SessionData.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.SyteRio.Model.Components;
using ValbeLia.SyteRio.Views;
using Xunit;

namespace SyteRioComponents.Tests
{
    /// <summary>
    /// What the tympanometry blocks show of a session made here, read off their view models (Mono
    /// has no WPF, so the views themselves are not drawn).
    /// </summary>
    public class ViewModelTests
    {
        [Fact]
        public void TheReflexTableFillsItsIpsiAndContraRowsFromTheLayoutEarsTests()
        {
            var session = new SuiteSession();
            session.Add(Decay(Ear.Right, Stimulus.Tone1000Hz, StimulusEarStatus.Ipsilateral), true);
            session.Add(Decay(Ear.Right, Stimulus.Tone2000Hz, StimulusEarStatus.SteadyContralateral), true);
            // The two right-ear tests feed the ipsilateral and contralateral tables; the left-ear
            // test at 500 Hz is the one the Right layout must leave out.
            session.Add(Decay(Ear.Left, Stimulus.Tone500Hz, StimulusEarStatus.Ipsilateral), true);
            // The component comes from its type's factory method, so the test works with the
            // configuration that method gives it, changed only in Layout.
            var component = Assert.IsType<ReflexTableComponent>(ReflexTableComponentType.Instance.CreateReportComponent());
            component.Configuration.Layout = Ear.Right;

            var table = Assert.IsType<ReflexTableComponentViewModel>(component.CreateReportComponentViewModel(false, new SessionData(session)));

            // Each table is padded to five rows, the measured stimuli first; the left ear's test
            // stays out.
            var ipsi = table.IpsiDecayReflexTableViewModel.ReflexData;
            var contra = table.ContraDecayReflexTableViewModel.ReflexData;
            Assert.Equal(new[] { 5, 5 }, new[] { ipsi.Count, contra.Count });
            // Padding rows leave FiftyPercentDecayTime empty, so filtering on it yields only the
            // measured rows, one per table here.
            Assert.Equal(new[] { Stimulus.Tone1000Hz }, ipsi.Where(row => !string.IsNullOrEmpty(row.FiftyPercentDecayTime)).Select(row => row.Stimulus));
            Assert.Equal(new[] { Stimulus.Tone2000Hz }, contra.Where(row => !string.IsNullOrEmpty(row.FiftyPercentDecayTime)).Select(row => row.Stimulus));
            Assert.Equal(Stimulus.Tone1000Hz, ipsi[0].Stimulus);
        }

        [Theory]
        [InlineData("Both", "Horizontal", true, true, 0, 1)]
        [InlineData("Contra", "Horizontal", false, true, 0, 0)]
        [InlineData("Both", "Vertical", true, true, 1, 0)]
        [InlineData("Ipsi", "Vertical", true, false, 1, 0)]
        public void TheReflexTablePlacesTheContraTableByTheStimulusEarAndLayoutAsTheyChange(
            string stimulusEar, string layout, bool ipsi, bool contra, int contraRow, int contraColumn)
        {
            var configuration = new ReflexTableConfiguration();
            // The view model exists before both properties are set, so the asserted values come
            // from its reaction to configuration changes.
            var table = new ReflexTableComponentViewModel(configuration, new SessionData(new SuiteSession()));

            configuration.StimulusEarOption = Enumeration<StimulusEarOption>.Convert(stimulusEar);
            configuration.ReflexIpsiContraLayout = Enumeration<ReflexIpsiContraLayout>.Convert(layout);

            // Reading the rows: Both with Horizontal puts the contra table beside the ipsi one
            // (row 0, column 1), and Both with Vertical puts it below (row 1, column 0). Contra
            // alone takes the first cell, and with Ipsi alone the contra position still follows
            // Vertical although that table is disabled.
            Assert.Equal(new object[] { ipsi, contra, ipsi && contra, contraRow, contraColumn },
                new object[] { table.IpsiEnabled, table.ContraEnabled, table.IpsiAndContraEnabled, table.ContraTableRow, table.ContraColumn });
        }

        [Theory]
        [InlineData("Right", "Y", "On", "B", "Off", "Ytm")]
        [InlineData("Right", "G", "Off", "Y", "On", "G")]
        [InlineData("Both", "Y", "Off", "Y", "Off", "Ya")]
        [InlineData("Both", "G", "Off", "B", "Off", "B")]
        [InlineData("Both", "Y", "Off", "G", "On", "Ytm")]
        public void TheTympanogramHeaderShowsTheRankedAdmittanceStatusWithItsBaseline(
            string layout, string rightStatus, string rightBaseline, string leftStatus, string leftBaseline, string header)
        {
            var session = new SuiteSession();
            session.Add(Tympanogram(Ear.Right, rightStatus, rightBaseline), true);
            session.Add(Tympanogram(Ear.Left, leftStatus, leftBaseline), true);
            // Reading the rows: with the Right layout only the right test counts, an On baseline
            // appends tm and Off appends nothing. With Both, the higher-ranked status heads (Y
            // over G, B over G), followed by tm when either baseline is On and by a when neither
            // is.
            var configuration = new TympanometryGraphConfiguration { Layout = Enumeration<Ear>.Convert(layout), ProbeTone = ProbeTone.Hz226 };

            var graph = new TympanometryGraphComponentViewModel(configuration, new SessionData(session));

            // TrimEnd strips any trailing t, m and a, leaving the status moniker; for Ytm that is
            // Y, and the expected header is the status followed by the rest, tm.
            var status = Enumeration<AdmittanceStatus>.Convert(header.TrimEnd('t', 'm', 'a'));
            Assert.Equal(status + header.Substring(status.Moniker.Length), graph.AdmittanceStatusHeader);
        }

        [Fact]
        public void TheEtfPerforatedBlockShowsTheNewEarsTestWhenItsLayoutChanges()
        {
            var session = new SuiteSession();
            session.Add(new EtfPerforatedTympanometry { Ear = Ear.Right, Timebase = new Millisecond(20000), MaximumPressure = new Pressure(400), OpenTime1 = new Millisecond(3000) }, true);
            session.Add(new EtfPerforatedTympanometry { Ear = Ear.Left, Timebase = new Millisecond(30000), MaximumPressure = new Pressure(-600), OpenTime1 = new Millisecond(5000) }, true);
            var configuration = new EtfPerforatedConfiguration { Layout = Ear.Right };
            // The block is built while Layout is Right, so the asserted values can only come from
            // its response to the later change to Left.
            var block = new EtfPerforatedComponentViewModel(configuration, new SessionData(session));

            configuration.Layout = Ear.Left;

            // The left test's timebase of 30000 ms shows as "30", and its maximum pressure and
            // first open time come through as plain numbers.
            Assert.Equal(new object[] { "30", -600.0, 5000.0 },
                new object[] { block.Timebase, (double) block.MaximumPressure.Value, (double) block.EarDetailViewModel.Line1.OpenTime.Value });
        }

        [Fact]
        public void TheReflexGraphFollowsALayoutChangeOfItsConfiguration()
        {
            var configuration = new ReflexGraphConfiguration { Layout = Ear.Right };
            var graph = new ReflexGraphComponentViewModel(configuration, new SessionData(new SuiteSession()) { ReportConfiguration = new ReportConfiguration() }, Size.Empty, false);

            // Only GraphLayout changes after construction, so the value "4" for TwoByTwo shows the
            // view model follows that property.
            configuration.GraphLayout = GraphLayout.TwoByTwo;

            Assert.Equal("4", graph.ReflexGraphLayoutValue);
        }

        [Fact]
        public void ASubTestHeaderReadsEmptyForASlotTheEarsTestDoesNotHold()
        {
            var session = new SuiteSession();
            // The multi-frequency test holds one saved tympanometry and the wideband test none, so
            // SavedTymp2 and UserTab2 both point past what the right ear's tests hold.
            var saved = new ObservableCollection<MultiHzStandardTympanometry> { new MultiHzStandardTympanometry { MultiHzProbeTone = MultiHzProbeTone.Hz226 } };
            session.Add(new MultiHzTympanometry { Ear = Ear.Right, SavedTympanometries = saved }, true);
            session.Add(new WideBandTympanometry { Ear = Ear.Right }, true);

            var multiHz = new MultiHzComponentViewModel(new MultiHzTympanometryGraphConfiguration { Layout = Ear.Right, SubTestType = MultiHzSubTestType.SavedTymp2 }, new SessionData(session), Size.Empty);
            var user = new WideBandUserComponentViewModel(new WideBandGraphConfiguration { Layout = Ear.Right, SubTestType = WideBandSubTestType.UserTab2 },
                new SessionData(session) { ReportConfiguration = new ReportConfiguration() });

            // IsNullOrEmpty accepts either a null or an empty header, so the test does not fix
            // which of the two a missing slot gives.
            Assert.All(new[] { multiHz.ProbeToneHeader, user.ProbeToneHeader }, header => Assert.True(string.IsNullOrEmpty(header)));
        }

        [Fact]
        public void DisposingOneTympanogramOrWbtBlockLeavesAnotherBlocksGraphAtWork()
        {
            // All four view models share this one SessionData, so the test checks that disposing
            // one view model does not affect the others built on it.
            var session = new SessionData(new SuiteSession());
            var first = new TympanometryGraphComponentViewModel(new TympanometryGraphConfiguration { Layout = Ear.Right, ProbeTone = ProbeTone.Hz226 }, session);
            var configuration = new TympanometryGraphConfiguration { Layout = Ear.Right, ProbeTone = ProbeTone.Hz226 };
            var second = new TympanometryGraphComponentViewModel(configuration, session);
            var firstWbt = new WideBandWBTComponentViewModel(new WideBandGraphConfiguration(), session);
            var wbtGraph = new WideBandGraphConfiguration();
            var secondWbt = new WideBandWBTComponentViewModel(wbtGraph, session);

            var wbtHeard = new System.Collections.Generic.List<string>();
            // The handler is attached before the disposals, so any property change the second
            // block raises afterwards is recorded.
            secondWbt.WideBandWBTViewModel.PropertyChanged += (sender, args) => wbtHeard.Add(args.PropertyName);

            first.Dispose();
            firstWbt.Dispose();
            configuration.Layout = Ear.Both;
            wbtGraph.Layout = Ear.Left;

            // IsCombined being true after Layout becomes Both, and EarBrush being raised after
            // Layout becomes Left, show that the surviving blocks still react to their own
            // configurations.
            Assert.True(second.DiagnosticTympanometryViewModel.IsCombined);
            Assert.Contains("EarBrush", wbtHeard);
        }

        private static DecayTympanometry Decay(Ear ear, Stimulus stimulus, StimulusEarStatus stimulusEar)
        {
            // Only ear, activator and stimulus-ear status vary. The fixed FiftyPercentDecayTime
            // gives every measured row a non-empty decay time, which the reflex table test filters
            // on.
            return new DecayTympanometry
            {
                Ear = ear,
                ProbeTone = ProbeTone.Hz226,
                Activator = stimulus,
                StimulusEarStatus = stimulusEar,
                AdmittanceStatus = AdmittanceStatus.Y,
                OriginatingDevice = TympanometerTypes.TympStarPro,
                Timebase = new Millisecond(12000),
                Pressure = new Pressure(-20),
                FiftyPercentDecayTime = new Millisecond(3000)
            };
        }

        private static DiagnosticTympanometry Tympanogram(Ear ear, string status, string baseline)
        {
            // Status and baseline arrive as monikers from the theory rows and are converted once;
            // the same status goes on the line, its peak and the test, so all three agree.
            var admittanceStatus = Enumeration<AdmittanceStatus>.Convert(status);
            var line = new DiagnosticLine
            {
                Volume = 1.1,
                PressureGradient = 95,
                GradientStatus = GradientStatus.TympWithDaPa,
                AdmittanceStatus = admittanceStatus,
                PeakCompliance = 1.2,
                PeakPressure = new Pressure(-50)
            };
            // The curve's highest point, at pressure -50 with 1.2, matches PeakPressure,
            // PeakCompliance and the peak record added next.
            line.Add(new[] { new XyPair(-400, 0.9), new XyPair(-50, 1.2), new XyPair(200, 0.6) });
            line.Add(new TympanometryPeak(admittanceStatus, new Pressure(-50), 1.2, 0));
            var test = new DiagnosticTympanometry
            {
                Ear = ear,
                ProbeTone = ProbeTone.Hz226,
                AdmittanceStatus = admittanceStatus,
                BaselineStatus = Enumeration<OnOff>.Convert(baseline),
                BaselineConfiguration = BaselineConfiguration.PositiveTail,
                OriginatingDevice = TympanometerTypes.TympStarPro
            };
            test.Add(line);
            return test;
        }
    }
}
