/*
 * Tests that build sessions or single tests by hand, give them to the tympanometry, reflex,
 * multi-Hz, ETF and wide-band view models, and check the lines, chart points, axis ranges and text
 * those view models produce. The private helpers at the end build diagnostic tympanograms, decay
 * tests, multi-Hz raw sweeps and wide-band graph lines with fixed probe tone and admittance
 * settings. Several tests change the configuration's Layout after the view model is made, so they
 * pass only if the view model reloads its data when the configuration changes. The static
 * constructor registers the Mono WPF types before any view model type is used.
 */
using System.Collections.Generic;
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
using ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.Decay;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Diagnostic;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.ETF;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.MultiHz;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand;
using ValbeLia.IxtadorSuiteCore.Views.WideBand;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Xunit;

namespace RalvoVex.Tests
{
    /// <summary>
    /// The data the tympanometry, reflex, multi-Hz and wide-band views shape from a session, read
    /// off their view models (Mono has no WPF: brushes and resources read as null).
    /// </summary>
    public class TympanometryViewTests
    {
        /// <summary>
        /// Runs once before the first test, so view model types that name WPF types can load on
        /// Mono.
        /// </summary>
        static TympanometryViewTests() => MonoWpfTypes.Register();

        [Fact]
        public void TheCombinedTympanogramShowsEachEarsPeakGradientAndVolume()
        {
            // Each tympanogram has three points, at -400 daPa, at its peak and at 200 daPa, with
            // 0.6 as the last admittance.
            var session = new SuiteSession();
            session.Add(Tympanogram(Ear.Right, -50, 1.8, 1.1, 95));
            session.Add(Tympanogram(Ear.Left, -150, 1.4, 0.9, 120));
            var configuration = new TympanometryGraphConfiguration { Layout = Ear.Both, ProbeTone = ProbeTone.Hz226 };

            var view = new DiagnosticTympanometryCombinedViewModel(configuration, new SessionData(session));

            // Worked through: the right ear peaks at 1.8, which gives 1.8 - 0.6 = 1.2; the left
            // ear peaks at 1.4, which gives 0.8. The values are rounded to six places to absorb
            // floating-point error.
            var right = view.RightTympanometryDetailViewModel.Lines.First();
            var left = view.LeftTympanometryDetailViewModel.Lines.First();
            // Baseline on with a positive tail: the peak is measured from the last point (0.6).
            Assert.Equal(new object[] { Ear.Right, -50, 1.2, "95.0", 1.1 },
                new object[] { right.Ear, right.PeakPressure.Value, System.Math.Round(right.PeakImmittance.Value, 6), right.PressureGradientString, right.EarVolume });
            Assert.Equal(new object[] { Ear.Left, -150, 0.8, "120.0", 0.9 },
                new object[] { left.Ear, left.PeakPressure.Value, System.Math.Round(left.PeakImmittance.Value, 6), left.PressureGradientString, left.EarVolume });
            // Only lines that hold points are counted; the null-conditional skips chart lines
            // whose collection is null, and each ear's curve has its three points.
            Assert.Equal(2, view.TympanometryChartViewModel.ChartLines.Count(l => l.DataPointCollection?.Count == 3));
        }

        [Fact]
        public void TheDecayGraphsShowTheLayoutEarsSelectedStimuliInOrderWithTheirDecayTimes()
        {
            // Five decays: only the right-ear ipsilateral ones fit the layout and the Ipsi option,
            // and the 1000 Hz one is then dropped because its stimulus is deselected, leaving 500
            // Hz and 4000 Hz.
            var session = new SuiteSession();
            session.Add(Decay(Ear.Right, Stimulus.Tone1000Hz, StimulusEarStatus.Ipsilateral, 4600), true);
            session.Add(Decay(Ear.Right, Stimulus.Tone500Hz, StimulusEarStatus.Ipsilateral, 2460), true);
            session.Add(Decay(Ear.Right, Stimulus.Tone2000Hz, StimulusEarStatus.SteadyContralateral, 3000), true);
            session.Add(Decay(Ear.Left, Stimulus.Tone500Hz, StimulusEarStatus.Ipsilateral, 1000), true);
            session.Add(Decay(Ear.Right, Stimulus.Tone4000Hz, StimulusEarStatus.Ipsilateral, 1500), true);
            var configuration = new ReflexDecayGraphConfiguration { Layout = Ear.Right, ProbeTone = ProbeTone.Hz226, StimulusEarOption = StimulusEarOption.Ipsi };
            configuration.ReflexGraphStimulusOptions.Tone1000Hz.IsSelected = false;

            var list = new VariableGraphListViewModel(configuration, new SessionData(session), GraphMode.Decay, new Size(1000, 600), false);

            var graphs = list.ViewModels.Cast<DecayDataViewModel>().ToList();
            Assert.Equal(new[] { Stimulus.Tone500Hz, Stimulus.Tone4000Hz }, graphs.Select(g => g.Stimulus));
            // Each graph carries the fifty-percent time given to the Decay helper, in
            // milliseconds.
            Assert.Equal(new[] { 2460, 1500 }, graphs.Select(g => g.DecayTime.Value));
            // 2460 ms is shown in seconds to one decimal, 2.46 rounded to 2.5; formatting with the
            // current culture keeps the decimal separator the same as the view model's.
            Assert.EndsWith(" " + 2.5.ToString("F1"), graphs[0].DecayTimeText);
            Assert.True(graphs.All(g => g.IsTestFound));
            // The stimulus stays on through a decay test: it has no off duration.
            Assert.True(graphs.All(g => g.OnDuration.Value == 10000 && g.OffDuration == null));
        }

        [Fact]
        public void WithoutAMatchingDecayTheGraphListShowsOnePlaceholderACell()
        {
            // An empty session has no decay for any ear, and a one-by-one layout has a single cell
            // to fill.
            var configuration = new ReflexDecayGraphConfiguration { Layout = Ear.Left, GraphLayout = GraphLayout.OneByOne };

            var list = new VariableGraphListViewModel(configuration, new SessionData(new SuiteSession()), GraphMode.Decay, new Size(1000, 600), false);

            // The cell still gets a decay view model, marked as having no test, so the list never
            // comes back empty.
            var placeholder = Assert.IsType<DecayDataViewModel>(list.ViewModels.Single());
            Assert.False(placeholder.IsTestFound);
        }

        [Fact]
        public void TheReflexSummaryShowsTheRequestedEarsThresholdWhenAnotherReflexHasNoTraces()
        {
            // Builds a left-ear, ipsilateral, 226 Hz reflex for the given stimulus with no traces.
            ReflexThresholdTympanometry Reflex(Stimulus stimulus) => new ReflexThresholdTympanometry
            {
                Ear = Ear.Left, ProbeTone = ProbeTone.Hz226, OriginatingDevice = TympanometerTypes.TympStar, Activator = stimulus, StimulusEarStatus = StimulusEarStatus.Ipsilateral
            };
            // The growth test holds a 2000 Hz reflex with no traces ahead of a 1000 Hz reflex with
            // one trace at 95 dB.
            var growth = new ReflexGrowthTympanometry();
            growth.AddReflex(Reflex(Stimulus.Tone2000Hz));
            var measured = Reflex(Stimulus.Tone1000Hz);
            measured.Add(new Trace(new Decibel(95), -0.2));
            growth.AddReflex(measured);
            var session = new SuiteSession();
            session.Add(Tympanogram(Ear.Left, -50, 1.8, 1.1, 95));
            session.Add(growth, true);
            // The table's layout is the right ear, but UpdateData asks for the left, and the row
            // read back must be the left ear's measured 1000 Hz threshold.
            var summary = new ReflexTympanometrySummaryViewModel<ReflexThresholdTympanometry>(new ReflexTableConfiguration { Layout = Ear.Right, ProbeTone = ProbeTone.Hz226 }, new SessionData(session));

            summary.UpdateData(session, ProbeTone.Hz226, Ear.Left);

            var row = summary.IpsilateralData.First();
            Assert.Equal(Stimulus.Tone1000Hz, row.Stimulus);
            // The intensity text is filled in from the trace, even though the 2000 Hz reflex
            // beside it has none.
            Assert.NotEqual(string.Empty, row.Intensity);
        }

        [Fact]
        public void AReflexGraphStartsAtTheWholeSecondBeforeItsFirstPoint()
        {
            // The points begin at 0.02 s and end at 1.98 s; the axis is expected to run from 0 to
            // 2.
            var reflex = new ReflexThresholdTympanometry { OriginatingDevice = TympanometerTypes.TympStar, AdmittanceStatus = AdmittanceStatus.Y };
            reflex.Add(new[] { new XyPair(0.02, 0), new XyPair(0.5, -0.1), new XyPair(1.98, -0.05) });
            var chart = new ReflexChartViewModel(new ReflexGraphConfiguration(), false);

            chart.UpdateData(reflex);

            Assert.Equal(new[] { 0.0, 2 }, new[] { chart.XAxisRange.Minimum, chart.XAxisRange.Maximum });
        }

        /// <summary>
        /// Each row gives the device, the stored reflex result or null, the fifty-percent time, and
        /// the name of the Resources phrase expected, with "" meaning an empty string.
        /// </summary>
        [Theory]
        [InlineData("TympStar", null, -1, "NAOnlyPhrase")]
        [InlineData("TympStar", null, FiftyPercentDecayTimeUtil.ClassicDecayFiftyPercentPointNotFound, "NonePhrase")]
        [InlineData("TympStarPro", "CNTTNF", 3000, "NotTestPhrase")]
        [InlineData("TympStarPro", "NS", -5, "NonePhrase")]
        [InlineData("TympStarPro", "ERROR", -5, "NotTestPhrase")]
        [InlineData("TympStarPro", "ERROR", 0, "")]
        public void LegacyDecayTimesAreShownAsTheirMeaning(string device, string result, int milliseconds, string phrase)
        {
            var decay = new DecayTympanometry
            {
                OriginatingDevice = Enumeration<TympanometerTypes>.Convert(device),
                ReflexResult = result == null ? null : Enumeration<ReflexTestResults>.Convert(result),
                FiftyPercentDecayTime = new Millisecond(milliseconds)
            };

            // The phrase is read from the static Resources property of that name through
            // reflection, hence the null target.
            var expected = phrase == "" ? "" : (string)typeof(ValbeLia.IxtadorSuiteCore.Properties.Resources).GetProperty(phrase).GetValue(null);
            Assert.Equal(expected, FiftyPercentDecayTimeUtil.GetFiftyPercentDecayTime(decay));
        }

        [Fact]
        public void TheMultiHzDeltaIsTheChangeFromTheSweepStartToThePeakPressureAtEachProbeTone()
        {
            // The standard line's peak is at -50 daPa, which is the pressure the Raw helper gives
            // each sweep's last point.
            var test = new MultiHzTympanometry
            {
                StandardTympanometry = new MultiHzStandardTympanometry(),
                ResonanceTympanometry = new MultiHzResonanceTympanometry { MultiHzProbeTone = MultiHzProbeTone.Hz500 },
                Delta = new MultiHzDelta { AdmittanceStatus = AdmittanceStatus.Y }
            };
            var standardLine = new DiagnosticLine { PeakPressure = new Pressure(-50) };
            test.StandardTympanometry.Add(standardLine);
            // The delta at each tone is the admittance at the peak minus the start: 1.3 - 0.5 =
            // 0.8 at 226 Hz and 0.1 - 0.4 = -0.3 at 500 Hz.
            test.MultiHzRawTympanometries = new ObservableCollection<MultiHzRawTympanometry> { Raw(MultiHzProbeTone.Hz226, 0.5, 1.3), Raw(MultiHzProbeTone.Hz500, 0.4, 0.1) };
            var chart = new MultiHzDeltaChartViewModel(new TympanometryGraphConfiguration());

            chart.UpdateData(test, AdmittanceStatus.Y);

            var delta = chart.ChartLines.First().DataPointCollection;
            // The X values are the probe tones in hertz, in sweep order.
            Assert.Equal(new[] { 226.0, 500.0 }, delta.Select(p => p.XValue));
            Assert.Equal(new[] { 0.8, -0.3 }, delta.Select(p => System.Math.Round(p.YValue.Value, 6)));
            // The resonance marker stands at the resonance tone over the whole delta axis.
            Assert.True(chart.ChartLines[1].DataPointCollection.All(p => p.XValue == 500));
        }

        [Fact]
        public void TheMultiHzDeltaReportFollowsALayoutChangeAndLeavesOutAToneWithoutAPointAtThePeak()
        {
            // A left-ear test is shown by a configuration that starts on the right ear, so data
            // appears only after the layout changes.
            var test = new MultiHzTympanometry
            {
                Ear = Ear.Left,
                StandardTympanometry = new MultiHzStandardTympanometry(),
                ResonanceTympanometry = new MultiHzResonanceTympanometry { MultiHzProbeTone = MultiHzProbeTone.Hz500 },
                Delta = new MultiHzDelta { AdmittanceStatus = AdmittanceStatus.Y }
            };
            test.StandardTympanometry.Add(new DiagnosticLine { PeakPressure = new Pressure(-50) });
            // This 1000 Hz sweep has points at 200 and 0 but none at the -50 daPa peak, so it
            // yields no delta point.
            var missesThePeak = new MultiHzRawTympanometry { MultiHzProbeTone = MultiHzProbeTone.Hz1000, XyPoints = new ObservableCollection<XyPair> { new XyPair(200, 0.6, 0), new XyPair(0, 0.9, 0) } };
            test.MultiHzRawTympanometries = new ObservableCollection<MultiHzRawTympanometry> { Raw(MultiHzProbeTone.Hz226, 0.5, 1.3), missesThePeak, Raw(MultiHzProbeTone.Hz500, 0.4, 0.1) };
            var session = new SuiteSession();
            session.Add(test, true);
            var configuration = new MultiHzDeltaGraphConfiguration { Layout = Ear.Right };
            var report = new MultiHzReportDeltaViewModel(configuration, new SessionData(session));

            configuration.Layout = Ear.Left;

            // Only 226 Hz and 500 Hz remain, which shows both that the report reloaded for the
            // left ear and that the sweep without a peak point was left out.
            Assert.Equal(new[] { 226.0, 500.0 }, report.DeltaChartViewModel.ChartLines.First().DataPointCollection.Select(p => p.XValue));
        }

        [Fact]
        public void TheAbsorbanceChartDrawsTheMeasuredAndPeakCurvesAndTheNormBandFrom250Hz()
        {
            // ShowNorm is on, so the norm lines are drawn as a band besides the two measured
            // curves.
            var absorbance = new WBAbsData { ShowNorm = true };
            absorbance.WideBandGraphLines.Add(GraphLine(WbAbsGraphLineType.MainDiffLine, (250, 20), (1000, 55), (4000, 80)));
            absorbance.WideBandGraphLines.Add(GraphLine(WbAbsGraphLineType.PeakLine, (250, 25), (1000, 60), (4000, 85)));
            // Both norm lines begin at 226 Hz, which is below the band's 250 Hz start, so that
            // point is not expected in the band.
            absorbance.NormLines.Add(GraphLine(WbAbsGraphLineType.MainDiffLine, (226, 5), (1000, 40), (4000, 60)));
            absorbance.NormLines.Add(GraphLine(WbAbsGraphLineType.MainDiffLine, (226, 15), (1000, 70), (4000, 90)));
            var test = new WideBandTympanometry { Ear = Ear.Left, WBAbsData = absorbance, WbtAveragePeak = new WbtAveragePeak() };
            var chart = new WideBandAbsorbanceChartViewModel(new WideBandGraphConfiguration { Layout = Ear.Left });

            chart.UpdateData(test);

            // The main and peak lines give the two chart lines, each keeping its own Y values in
            // order.
            Assert.Equal(2, chart.ChartLines.Count);
            Assert.Equal(new[] { 20.0, 55, 80 }, chart.ChartLines[0].DataPointCollection.Select(p => p.YValue.Value));
            Assert.Equal(new[] { 25.0, 60, 85 }, chart.ChartLines[1].DataPointCollection.Select(p => p.YValue.Value));
            // The two norm lines close one band: the lower one forwards, the upper one back.
            Assert.Equal(new[] { (1000.0, 40.0), (4000, 60), (4000, 90), (1000, 70) },
                chart.NormChartLines.Single().DataPointCollection.Select(p => (p.XValue, p.YValue.Value)));
            // The absorbance axis is expected to run from 0 to 100.
            Assert.Equal(new[] { 0.0, 100 }, new[] { chart.YAxisRange.Minimum, chart.YAxisRange.Maximum });
        }

        [Fact]
        public void EachWideBandFrequencyLineIsDrawnAsACurveOfItsOwn()
        {
            // Two frequency lines over the same pressures must stay two curves rather than being
            // joined into one.
            var peak = new WbtAveragePeak
            {
                WideBandGraphLines = new ObservableCollection<WideBandGraphLine>
                {
                    GraphLine(WbAbsGraphLineType.WBTFreqLine, (-200, 20), (0, 60)), GraphLine(WbAbsGraphLineType.WBTFreqLine, (-200, 30), (0, 70))
                }
            };
            var chart = new WideBandWBTChartViewModel(new WideBandGraphConfiguration { Layout = Ear.Left });

            chart.UpdateData(new WideBandTympanometry { Ear = Ear.Left, WbtAveragePeak = peak });

            Assert.Equal(new[] { new[] { 20.0, 60 }, new[] { 30.0, 70 } }, chart.ChartLines.Select(l => l.DataPointCollection.Select(p => p.YValue.Value)));
        }

        [Fact]
        public void AWideBandCustomAverageWithoutAPeakReadsNotPresent()
        {
            // The average peak absorbance of 0.734 is expected as "73", that is 73.4 percent shown
            // as a whole number; the custom average is enabled but its peak is NaN.
            var test = new WideBandTympanometry
            {
                Ear = Ear.Right,
                WbtAveragePeak = new WbtAveragePeak { Absorbance = 0.734 },
                WBCustomFreqAvg = new WBCustomFreqAvg { Enabled = true, PeakAbsorbance = double.NaN }
            };
            // The detail view is built with an empty session and receives its test only through
            // UpdateData.
            var detail = new WideBandDetailViewModel(new WideBandGraphConfiguration { Layout = Ear.Right }, new SessionData(), Ear.Right);

            detail.UpdateData(test);

            Assert.Equal(new[] { "73", ValbeLia.IxtadorSuiteCore.Properties.Resources.NPPhrase }, new[] { detail.PeakAbsorbanceInPercentage, detail.CustomPeakAbsorbanceInPercentage });
        }

        [Fact]
        public void ThePerforatedEtfChartFollowsALayoutChangeToTheOtherEarsTest()
        {
            // The two ears' tests have different Y ranges, 0 to 400 and -600 to 0, so the axis
            // shows which ear's test is drawn.
            var right = new EtfPerforatedTympanometry { Ear = Ear.Right, OriginatingDevice = TympanometerTypes.TympStarPro, Timebase = new Millisecond(30000), YAxisMinimum = 0, YAxisMaximum = 400 };
            right.Add(new[] { new XyPair(0, 120), new XyPair(2, 250) });
            var left = new EtfPerforatedTympanometry { Ear = Ear.Left, OriginatingDevice = TympanometerTypes.TympStarPro, Timebase = new Millisecond(30000), YAxisMinimum = -600, YAxisMaximum = 0 };
            left.Add(new[] { new XyPair(0, -100), new XyPair(3, -300), new XyPair(6, -50) });
            var session = new SuiteSession();
            session.Add(right, true);
            session.Add(left, true);
            var configuration = new EtfPerforatedConfiguration { Layout = Ear.Right };
            var chart = new EtfPerforatedChartViewModel(configuration, new SessionData(session));

            // After the switch the chart must show the left test's own Y range and its three X
            // values.
            configuration.Layout = Ear.Left;

            Assert.Equal(new[] { -600.0, 0 }, new[] { chart.YAxisRange.Minimum, chart.YAxisRange.Maximum });
            Assert.Equal(new[] { 0.0, 3, 6 }, chart.ChartLines.Single().DataPointCollection.Select(p => p.XValue));
        }

        [Fact]
        public void AUserTabHoldingADifferenceShowsTheDifferenceChartOfItsOperands()
        {
            // The difference is between the operands "Norm" and "R"; the reflectance graph type
            // decides the chart's Y axis label.
            var difference = new WBDiffData { WbAbsGraphType = WbAbsGraphType.Reflectance, OperandLeft = "Norm", OperandRight = "R", NormSettingName = "Adult" };
            difference.WideBandGraphLines.Add(GraphLine(WbAbsGraphLineType.MainDiffLine, (250, -10), (1000, 15), (4000, 5)));
            var session = new SuiteSession();
            session.Add(new WideBandTympanometry
            {
                Ear = Ear.Right,
                WBUserTab1 = new WBUserTab { WideBandSubTestType = WideBandSubTestType.Diff, Item = difference, WBDiffData = difference }
            });
            var configuration = new WideBandGraphConfiguration { Layout = Ear.Right };
            var provider = new SessionData(session) { ReportConfiguration = new ReportConfiguration() };

            // The view is asked for a difference sub-test with 1, matching the test's WBUserTab1.
            var view = new WideBandUserViewModel(configuration, provider, WideBandSubTestType.Diff, 1);

            Assert.True(view.IsDiffChartDisplay);
            // The operand text joins the left and right operands with " - ".
            Assert.Equal("Norm - R", view.DiffLeftRightOperand);
            Assert.Equal(new[] { (250.0, -10.0), (1000, 15), (4000, 5) },
                view.DiffChartViewModel.ChartLines.Single().DataPointCollection.Select(p => (p.XValue, p.YValue.Value)));
            Assert.Equal(ValbeLia.IxtadorSuiteCore.Properties.Resources.ReflectancePercentPhrase, view.DiffChartViewModel.YAxisLabel);
        }

        /// <summary>
        /// Builds a 226 Hz, Y-admittance diagnostic test with baseline on and a positive tail. Its
        /// single line has three points: 0.9 at -400 daPa, the given peak, and 0.6 at 200 daPa. A
        /// peak entry at the same pressure and admittance is added alongside the points.
        /// </summary>
        private static DiagnosticTympanometry Tympanogram(Ear ear, int peakPressure, double peakAdmittance, double volume, double pressureGradient)
        {
            var line = new DiagnosticLine
            {
                Volume = volume,
                PressureGradient = pressureGradient,
                GradientStatus = GradientStatus.TympWithDaPa,
                AdmittanceStatus = AdmittanceStatus.Y,
                PeakCompliance = peakAdmittance,
                PeakPressure = new Pressure(peakPressure)
            };
            line.Add(new[] { new XyPair(-400, 0.9), new XyPair(peakPressure, peakAdmittance), new XyPair(200, 0.6) });
            line.Add(new TympanometryPeak(AdmittanceStatus.Y, new Pressure(peakPressure), peakAdmittance, 0));
            var test = new DiagnosticTympanometry
            {
                Ear = ear,
                ProbeTone = ProbeTone.Hz226,
                AdmittanceStatus = AdmittanceStatus.Y,
                BaselineStatus = OnOff.On,
                BaselineConfiguration = BaselineConfiguration.PositiveTail,
                OriginatingDevice = TympanometerTypes.TympStarPro
            };
            test.Add(line);
            return test;
        }

        /// <summary>
        /// Every decay has a 12000 ms timebase and a 10000 ms on-duration, which the decay-graph
        /// test checks on each graph.
        /// </summary>
        private static DecayTympanometry Decay(Ear ear, Stimulus stimulus, StimulusEarStatus stimulusEar, int fiftyPercentTime)
        {
            return new DecayTympanometry
            {
                Ear = ear,
                ProbeTone = ProbeTone.Hz226,
                Activator = stimulus,
                StimulusEarStatus = stimulusEar,
                AdmittanceStatus = AdmittanceStatus.Y,
                OriginatingDevice = TympanometerTypes.TympStarPro,
                Timebase = new Millisecond(12000),
                OnDuration = new Millisecond(10000),
                FiftyPercentDecayTime = new Millisecond(fiftyPercentTime)
            };
        }

        /// <summary>
        /// Builds one multi-Hz sweep whose point at 200 daPa holds the start admittance and whose
        /// point at -50 daPa, the peak pressure the tests use, holds the peak admittance.
        /// </summary>
        private static MultiHzRawTympanometry Raw(MultiHzProbeTone probeTone, double start, double atPeak)
        {
            return new MultiHzRawTympanometry
            {
                MultiHzProbeTone = probeTone,
                XyPoints = new ObservableCollection<XyPair> { new XyPair(200, start, 0), new XyPair(0, 0.7, 0), new XyPair(-50, atPeak, 0) }
            };
        }

        /// <summary>
        /// Turns each (X, Y) tuple into an XyPair, in order, on a line of the given type.
        /// </summary>
        private static WideBandGraphLine GraphLine(WbAbsGraphLineType type, params (double X, double Y)[] points)
        {
            var line = new WideBandGraphLine { WbAbsGraphLineType = type };
            line.Add(points.Select(p => new XyPair(p.X, p.Y)));
            return line;
        }
    }
}
