/*
 * Every kind of tympanometry test is checked through one theory. The Kinds table maps a kind name
 * to a pair of delegates, one that builds a sample and one that checks the object read back, and
 * KindNames turns its keys into theory cases. Each case sets the shared fields, reads the test
 * back as ITest, compares identity, ear and examiner, and then runs the kind's own checks. Helpers
 * build the shared sample line, reflex and graph line. Two further tests cover cleared reflex data
 * and the multi-Hz composite read through the suite factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Xunit;

namespace IXTADORTympanometry.Tests
{
    /// <summary>
    /// Each kind of tympanometry test is written as the suite stores it and rebuilt through
    /// TympanometryObjectFactory, with the data that kind carries.
    /// </summary>
    public class RoundTripTests
    {
        static RoundTripTests() => MonoWpfTypes.Register();

        /// <summary>
        /// A fixed value, so the builder and checker delegates in the static table compare against
        /// the same GUID.
        /// </summary>
        private static readonly Guid DeviceTest = new Guid("6f1c1d8e-35a5-4b8e-9d2b-8d1b3f0f6a11");

        /// <summary>
        /// Every line made here has Y status, a peak pressure of -15 and one Y peak of 1.1 at -15,
        /// which AssertLine expects. The points come from the caller and are added before the peak.
        /// </summary>
        private static DiagnosticLine Line(params XyPair[] points)
        {
            var line = new DiagnosticLine { AdmittanceStatus = AdmittanceStatus.Y, PeakPressure = new Pressure(-15) };
            line.Add(points);
            line.Add(new TympanometryPeak(AdmittanceStatus.Y, new Pressure(-15), 1.1, 20));
            return line;
        }

        /// <summary>
        /// The expected values are fixed to SampleLine's two points, so this applies only to lines
        /// that SampleLine built. That includes the multi-Hz standard line.
        /// </summary>
        private static void AssertLine(DiagnosticLine line)
        {
            Assert.Equal(new[] { -200.0, 0.0 }, line.XyPairs.Select(p => p.X));
            Assert.Equal(new[] { 0.5, 1.2 }, line.XyPairs.Select(p => p.Y));
            Assert.Equal(new[] { 10.0, 20.0 }, line.XyPairs.Select(p => p.Phase));
            Assert.Equal(-15, line.PeakPressure.Value);
            Assert.Equal(1.1, line.Peaks.Single().Impedance);
        }

        private static DiagnosticLine SampleLine() => Line(new XyPair(-200, 0.5, 10), new XyPair(0, 1.2, 20));

        /// <summary>
        /// A 1000 Hz threshold reflex with one trace at the given intensity and amplitude 0.04.
        /// ReflexGrowth and the cleared-data test reuse it.
        /// </summary>
        private static ReflexThresholdTympanometry Reflex(double intensity)
        {
            var reflex = new ReflexThresholdTympanometry { Activator = Stimulus.Tone1000Hz, ReflexType = ReflexTypes.Threshold };
            reflex.Add(new Trace(new Decibel(intensity), 0.04));
            return reflex;
        }

        /// <summary>
        /// A one-point line tagged with its line type, so the WideBand check can tell the WBT
        /// average, peak and norm lines apart after reading.
        /// </summary>
        private static WideBandGraphLine GraphLine(WbAbsGraphLineType type, double x, double y)
        {
            var line = new WideBandGraphLine { WbAbsGraphLineType = type };
            line.Add(new XyPair(x, y));
            return line;
        }

        /// <summary>
        /// Shared by the MultiHzStandard kind and the composite MultiHzTympanometry test, and both
        /// expect the same tone and SampleLine back.
        /// </summary>
        private static MultiHzStandardTympanometry MultiHzStandard()
        {
            var standard = new MultiHzStandardTympanometry { MultiHzProbeTone = MultiHzProbeTone.Hz250, AutoSequence = OnOff.On };
            standard.Add(SampleLine());
            return standard;
        }

        /// <summary>
        /// Building this table only creates delegates; no test object exists until a case calls
        /// Item1. Static field initializers run before the static constructor body, so every test
        /// is built after MonoWpfTypes.Register has been called. Item1 builds a fresh test on each
        /// call.
        /// </summary>
        private static readonly Dictionary<string, Tuple<Func<Tympanometry>, Action<Tympanometry>>> Kinds =
            new Dictionary<string, Tuple<Func<Tympanometry>, Action<Tympanometry>>>
            {
                ["Diagnostic"] = Kind(() =>
                {
                    // BaselineStatus is set here, but the check reads OrigBaselineStatus. The read
                    // test must carry the written status in that property.
                    var test = new DiagnosticTympanometry { ProbeTone = ProbeTone.Hz1000, EarCanalVolumeOrC1 = 1.25, BaselineStatus = OnOff.On };
                    test.Add(SampleLine());
                    return test;
                }, (DiagnosticTympanometry read) =>
                {
                    Assert.Same(ProbeTone.Hz1000, read.ProbeTone);
                    Assert.Equal(1.25, read.EarCanalVolumeOrC1);
                    Assert.Same(OnOff.On, read.OrigBaselineStatus);
                    AssertLine(read.Lines.Single());
                }),
                ["EtfIntact"] = Kind(() =>
                {
                    // Two identical lines, so the check can see that the count survives and that
                    // the last line reads back whole.
                    var test = new EtfIntactTympanometry();
                    test.Add(SampleLine());
                    test.Add(SampleLine());
                    return test;
                }, (EtfIntactTympanometry read) =>
                {
                    Assert.Equal(2, read.Lines.Count());
                    AssertLine(read.Lines.Last());
                }),
                ["EtfPerforated"] = Kind(() =>
                {
                    var test = new EtfPerforatedTympanometry { OpenPressure1 = new Pressure(250), OpenTime1 = new Millisecond(1200) };
                    // The first argument is X and the second is Y, so the check expects 250 as the
                    // point's Y.
                    test.Add(new XyPair(1.2, 250));
                    return test;
                }, (EtfPerforatedTympanometry read) =>
                {
                    Assert.Equal(250, read.OpenPressure1.Value);
                    Assert.Equal(1200, read.OpenTime1.Value);
                    Assert.Equal(250, read.XyPairs.Single().Y);
                }),
                ["EtfPatulous"] = Kind(() =>
                {
                    // The condition type carries a type, a label and an abbreviated label, but
                    // only the label is checked after reading.
                    var data = new EtfPatulousData
                    {
                        Ear = Ear.Left,
                        ProbeTone = ProbeTone.Hz226,
                        Activator = Stimulus.Tone500Hz,
                        Immittance = AdmittanceStatus.Y,
                        Pressure = -50,
                        Peak = "0.4",
                        OnTime = 3,
                        PatulousTestConditionType = new PatulousTestConditionType { Type = "2", Label = "Sitting", AbbreviatedLabel = "S" }
                    };
                    // Per the checks, each PatulousPoint holds time, curve Y, phase and stimulus
                    // level, in that order. ToXyPair gives time as X, then Y and phase. The second
                    // point's stimulus level of 0 must survive.
                    data.Add(new[] { new PatulousPoint(0.5, 1.2, 30, 90), new PatulousPoint(1.0, 1.4, 32, 0) });
                    return new EtfPatulousTympanometry { ClickRate = 4, EtfPatulousData = new List<EtfPatulousData> { data } };
                }, (EtfPatulousTympanometry read) =>
                {
                    Assert.Equal(4, read.ClickRate);
                    var data = read.EtfPatulousData.Single();
                    Assert.Equal(-50, data.Pressure);
                    Assert.Equal("0.4", data.Peak);
                    Assert.Same(Stimulus.Tone500Hz, data.Activator);
                    Assert.Same(AdmittanceStatus.Y, data.Immittance);
                    Assert.Equal("Sitting", data.PatulousTestConditionType.Label);
                    Assert.Equal(new[] { 0.5, 1.0 }, data.Points.Select(p => p.Time));
                    Assert.Equal(new[] { 90.0, 0.0 }, data.Points.Select(p => p.StimulusLevel));
                    var curvePoint = data.Points.First().ToXyPair();
                    Assert.Equal(new[] { 0.5, 1.2, 30 }, new[] { curvePoint.X, curvePoint.Y, curvePoint.Phase });
                }),
                ["ReflexThreshold"] = Kind(() => Reflex(95), (ReflexThresholdTympanometry read) =>
                {
                    Assert.Same(Stimulus.Tone1000Hz, read.Activator);
                    Assert.Same(ReflexTypes.Threshold, read.ReflexType);
                    Assert.Equal(95, read.Traces.Single().Intensity.Value);
                    Assert.Equal(0.04, read.Traces.Single().Amplitude);
                }),
                ["ReflexGrowth"] = Kind(() =>
                {
                    var test = new ReflexGrowthTympanometry();
                    // Intensities 90 and 100 must come back in the order they were added.
                    test.AddReflexes(new[] { Reflex(90), Reflex(100) });
                    return test;
                }, (ReflexGrowthTympanometry read) =>
                    Assert.Equal(new[] { 90.0, 100.0 }, read.Reflexes.Select(r => r.Traces.Single().Intensity.Value))),
                ["ReflexDecay"] = Kind(() => new DecayTympanometry { FiftyPercentDecayTime = new Millisecond(5500) },
                    (DecayTympanometry read) => Assert.Equal(5500, read.FiftyPercentDecayTime.Value)),
                ["Arlt"] = Kind(() =>
                {
                    var test = new ArltTympanometry { NumberAveraged = 8, PrestimulusTime = new Millisecond(100) };
                    // The latency time 42 is read back as the string "42" through
                    // GetFirstLatencyTime.
                    test.Add(new LatencyResult(LatencyLabel.P1, 42, StimulusEvent.On, "10"));
                    return test;
                }, (ArltTympanometry read) =>
                {
                    Assert.Equal(8, read.NumberAveraged);
                    Assert.Equal(100, read.PrestimulusTime.Value);
                    Assert.Equal("42", read.GetFirstLatencyTime());
                }),
                ["Screening"] = Kind(() =>
                {
                    var test = new ScreeningTympanometry { EarCanalVolumeOrC1 = 0.9 };
                    test.Add(SampleLine());
                    return test;
                }, (ScreeningTympanometry read) =>
                {
                    Assert.Equal(0.9, read.EarCanalVolumeOrC1);
                    AssertLine(read.Lines.Single());
                }),
                ["MultiHzStandard"] = Kind(MultiHzStandard, (MultiHzStandardTympanometry read) =>
                {
                    Assert.Same(MultiHzProbeTone.Hz250, read.MultiHzProbeTone);
                    Assert.Same(OnOff.On, read.AutoSequence);
                    AssertLine(read.Lines.Single());
                }),
                ["MultiHzResonance"] = Kind(() => new MultiHzResonanceTympanometry { MultiHzProbeTone = MultiHzProbeTone.Hz300 },
                    (MultiHzResonanceTympanometry read) =>
                    {
                        Assert.Same(MultiHzProbeTone.Hz300, read.MultiHzProbeTone);
                        // MultiHzSubTestType is never assigned when the test is built, so
                        // Resonance here is what the read object reports without being told.
                        Assert.Same(MultiHzSubTestType.Resonance, read.MultiHzSubTestType);
                    }),
                ["MultiHzRaw"] = Kind(() => new MultiHzRawTympanometry
                {
                    TestType = "Raw",
                    XyPoints = new ObservableCollection<XyPair> { new XyPair(-100, 0.7, 5) },
                    Peaks = new ObservableCollection<TympanometryPeak> { new TympanometryPeak(AdmittanceStatus.B, new Pressure(-20), 0.8, 45) }
                }, (MultiHzRawTympanometry read) =>
                {
                    Assert.Equal("Raw", read.TestType);
                    Assert.Equal(0.7, read.XyPoints.Single().Y);
                    Assert.Equal(-20, read.Peaks.Single().Pressure.Value);
                }),
                ["WideBandStandard"] = Kind(() =>
                {
                    var test = new WideBandStandardTympanometry { ProbeTone = ProbeTone.Hz678, DeviceTestGuid = DeviceTest };
                    test.Add(SampleLine());
                    return test;
                }, (WideBandStandardTympanometry read) =>
                {
                    Assert.Same(ProbeTone.Hz678, read.ProbeTone);
                    Assert.Equal(DeviceTest, read.DeviceTestGuid);
                    AssertLine(read.Lines.Single());
                }),
                ["WideBand"] = Kind(() =>
                {
                    var test = new WideBandTympanometry { DeviceTestGuid = DeviceTest, ClientAge = SuiteClientAge.Adult };
                    // The name is set on the WBClientAge object the test already holds after
                    // construction, and the check expects it back alongside ClientAge.
                    test.WBClientAge.Name = "Adult 18+";
                    test.WbtAveragePeak = new WbtAveragePeak
                    {
                        Pressure = -20,
                        ShowWbtCurve = true,
                        WideBandGraphLines = new ObservableCollection<WideBandGraphLine> { GraphLine(WbAbsGraphLineType.WBTAvgLine, -20, 61.5) }
                    };
                    test.WBAbsData = new WBAbsData
                    {
                        Pressure = -20,
                        WbAbsGraphType = WbAbsGraphType.Absorbance,
                        WideBandGraphLines = new ObservableCollection<WideBandGraphLine> { GraphLine(WbAbsGraphLineType.PeakLine, 1000, 0.55) },
                        NormLines = new ObservableCollection<WideBandGraphLine> { GraphLine(WbAbsGraphLineType.NormMonoLine, 1000, 0.4) }
                    };
                    return test;
                }, (WideBandTympanometry read) =>
                {
                    Assert.Equal(DeviceTest, read.DeviceTestGuid);
                    Assert.Same(SuiteClientAge.Adult, read.ClientAge);
                    Assert.Equal("Adult 18+", read.WBClientAge.Name);
                    Assert.True(read.WbtAveragePeak.ShowWbtCurve);
                    var wbtLine = read.WbtAveragePeak.WideBandGraphLines.Single();
                    Assert.Same(WbAbsGraphLineType.WBTAvgLine, wbtLine.WbAbsGraphLineType);
                    Assert.Equal(61.5, wbtLine.XyPairs.Single().Y);
                    Assert.Same(WbAbsGraphType.Absorbance, read.WBAbsData.WbAbsGraphType);
                    Assert.Equal(0.55, read.WBAbsData.WideBandGraphLines.Single().XyPairs.Single().Y);
                    Assert.Same(WbAbsGraphLineType.NormMonoLine, read.WBAbsData.NormLines.Single().WbAbsGraphLineType);
                }),
            };

        /// <summary>
        /// Adapts a typed builder and checker to the untyped pair. The built test is upcast to
        /// Tympanometry. Before checking, Assert.IsType requires the read object to be exactly T,
        /// so a factory that builds a different kind fails the case before any field is compared.
        /// </summary>
        private static Tuple<Func<Tympanometry>, Action<Tympanometry>> Kind<T>(Func<T> make, Action<T> check) where T : Tympanometry
        {
            return Tuple.Create<Func<Tympanometry>, Action<Tympanometry>>(() => make(), read => check(Assert.IsType<T>(read)));
        }

        /// <summary>
        /// One object array per key, so each kind runs as its own theory case named by that key.
        /// </summary>
        public static IEnumerable<object[]> KindNames() => Kinds.Keys.Select(name => new object[] { name });

        [Theory]
        [MemberData(nameof(KindNames))]
        public void EachKindOfTestIsReadBackThroughTheObjectFactory(string kind)
        {
            // Ear and examiner are set after the kind's builder runs, so every kind is checked for
            // these shared fields whatever its builder sets.
            var test = Kinds[kind].Item1();
            test.Ear = Ear.Left;
            test.ExaminerName = "Ann Smith";

            var read = Stored.ReadBack<ITest>(test);

            // A matching entity id shows the read object stands for the same test rather than a
            // new one.
            Assert.Equal(test.EntityId, ((Tympanometry)read).EntityId);
            Assert.Same(Ear.Left, ((Tympanometry)read).Ear);
            Assert.Equal("Ann Smith", read.ExaminerName);
            // The kind's own checks run last, on the same object that passed the shared checks.
            Kinds[kind].Item2((Tympanometry)read);
        }

        [Fact]
        public void ClearedTracesAndPointsOfAReflexAreNotStored()
        {
            var reflex = Reflex(95);
            reflex.Add(new XyPair(0, 0.04));
            // A point and a trace exist but are cleared before writing, and the read-back
            // collections must be empty rather than restored.
            reflex.ClearTraces();
            reflex.ClearXyPairs();

            var read = Stored.ReadBack<ReflexThresholdTympanometry>(reflex);

            Assert.Empty(read.Traces);
            Assert.Empty(read.XyPairs);
        }

        [Fact]
        public void MultiHzPartsAreReadBackUnderTheNamesTheSuiteRegisters()
        {
            // Its two points are what the check below expects. Lines2 is set to an empty list.
            var line = new MultiHzDeltaLine { AdmittanceStatus = AdmittanceStatus.B };
            line.Add(new[] { new XyPair(250, 1.1), new XyPair(500, 0.4) });
            var test = new MultiHzTympanometry
            {
                Frequencies = "250,500",
                StandardTympanometry = MultiHzStandard(),
                Delta = new MultiHzDelta { AdmittanceStatus = AdmittanceStatus.B, Lines = new List<MultiHzDeltaLine> { line }, Lines2 = new List<MultiHzDeltaLine>() }
            };

            // This read goes through Stored.SuiteFactory instead of the default used by ReadBack.
            // The SameKind multi-Hz test also reads MultiHzTympanometry this way.
            var read = Stored.ReadBack<MultiHzTympanometry>(test, Stored.SuiteFactory);

            Assert.Equal("250,500", read.Frequencies);
            Assert.Same(MultiHzProbeTone.Hz250, read.StandardTympanometry.MultiHzProbeTone);
            AssertLine(read.StandardTympanometry.Lines.Single());
            // Delta's sub-test type was never set when building, yet it must come back as Delta.
            Assert.Same(MultiHzSubTestType.Delta, read.Delta.MultiHzSubTestType);
            var readLine = read.Delta.Lines.Single();
            Assert.Same(AdmittanceStatus.B, readLine.AdmittanceStatus);
            Assert.Equal(new[] { 250.0, 500.0 }, readLine.XyPairs.Select(p => p.X));
            Assert.Equal(new[] { 1.1, 0.4 }, readLine.XyPairs.Select(p => p.Y));
        }
    }
}
