/*
 * Builds an ear's tympanogram, reflex growth test and both tube-function tests, and passes them
 * through ImpedanceDataConverter. The round trip goes CreateFormat500 for one ear, then GetBlob,
 * Deserialize and GetTests, and the test compares what comes back with what went in. Curves are
 * compared through Points, which turns each XyPair into an "X Y" string, so both sides are
 * compared by value in the same format. Each fixture method builds a new object on every call, so
 * a test can change its copy without affecting the others. The later tests check exporting twice,
 * fields left empty in the measurement, the choice of reflex signal level and how a tube-function
 * curve is thinned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuite.Noah.Impedance;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Xunit;

namespace ValbeLia.IxtadorSuite.Noah.Tests
{
    /// <summary>
    /// An ear's tympanometry, reflex and tube-function tests written as the HIMSA impedance
    /// measurement (format 500) the way the Noah bridge saves them, and read back as it reads them.
    /// </summary>
    public class ImpedanceConversionTests
    {
        /// <summary>
        /// Runs before the first instance of the class is created, so the Mono WPF types are
        /// registered before any test in this class uses the converter.
        /// </summary>
        static ImpedanceConversionTests() => MonoWpfTypes.Register();

        /// <summary>
        /// This value is passed to GetTests, and every test read back is expected to carry it as
        /// its CreationDate.
        /// </summary>
        private static readonly DateTime Created = new DateTime(2024, 3, 5, 10, 30, 0);

        /// <summary>
        /// The ear is a parameter so that the session can also hold a left-ear tympanogram, which a
        /// right-ear export must leave out.
        /// </summary>
        internal static DiagnosticTympanometry Tympanogram(Ear ear)
        {
            var tympanogram = new DiagnosticTympanometry
            {
                Ear = ear, OriginatingDevice = TympanometerTypes.Allegro, ProbeTone = ProbeTone.Hz226, AdmittanceStatus = AdmittanceStatus.Y,
                BaselineStatus = OnOff.On, EarCanalVolumeOrC1 = 1.2
            };
            // The peak pressure of -10 and peak compliance of 0.8 match the curve's point (-10,
            // 0.8).
            var line = new DiagnosticLine { AdmittanceStatus = AdmittanceStatus.Y, PeakPressure = new Pressure(-10), PeakCompliance = 0.8, PressureRateValue = 200 };
            line.Add(new[] { new XyPair(-200, 0.2), new XyPair(-100, 0.45), new XyPair(-10, 0.8), new XyPair(100, 0.3), new XyPair(200, 0.25) });
            tympanogram.Add(line);
            return tympanogram;
        }

        private static ReflexGrowthTympanometry ReflexGrowth()
        {
            var reflex = new ReflexThresholdTympanometry
            {
                Ear = Ear.Right, Activator = Stimulus.Tone1000Hz, ProbeTone = ProbeTone.Hz226, StimulusEarStatus = StimulusEarStatus.Ipsilateral, Pressure = new Pressure(-10), Marked = true
            };
            // This 95 dB trace is the level that the growth test's signal level is expected to
            // take in the test with no marked reflex.
            reflex.Add(new Trace(new Decibel(95), 0.06) { ReflexResult = ReflexTestResults.Yes });
            // The deflections are negative, and the read-back test expects only their size to
            // survive.
            reflex.Add(new[] { new XyPair(0, 0), new XyPair(0.5, -0.04), new XyPair(1, -0.06), new XyPair(1.5, -0.02) });
            var growth = new ReflexGrowthTympanometry
            {
                Ear = Ear.Right, Activator = Stimulus.Tone1000Hz, ProbeTone = ProbeTone.Hz226, StimulusEarStatus = StimulusEarStatus.Ipsilateral,
                Pressure = new Pressure(-10), ReflexResult = ReflexTestResults.Yes
            };
            growth.AddReflexes(new[] { reflex });
            return growth;
        }

        private static EtfIntactTympanometry EtfIntact()
        {
            var etf = new EtfIntactTympanometry
            {
                Ear = Ear.Right, OriginatingDevice = TympanometerTypes.Allegro, ProbeTone = ProbeTone.Hz226, AdmittanceStatus = AdmittanceStatus.Y,
                StartPressure = new Pressure(0), EarCanalVolumeOrC1 = 1.1
            };
            // Two lines with peaks at -20 and 30 daPa, which must come back as two lines in the
            // same order.
            foreach (var peak in new[] { -20, 30 })
            {
                var line = new DiagnosticLine { PressureRate = PressureRate._200DaPaSec };
                line.Add(new[] { new XyPair(-200, 0.3), new XyPair(peak, 0.9), new XyPair(200, 0.35) });
                etf.Add(line);
            }
            return etf;
        }

        private static EtfPerforatedTympanometry EtfPerforated()
        {
            var etf = new EtfPerforatedTympanometry { Ear = Ear.Right, OpenPressure1 = new Pressure(250), OpenTime1 = new Millisecond(1500), ClosePressure1 = new Pressure(120) };
            // X is time in seconds and Y is pressure: the curve opens at 250 after 1.5 s and
            // closes at 120.
            etf.Add(new[] { new XyPair(0, 0), new XyPair(1.5, 250), new XyPair(3, 120) });
            return etf;
        }

        private static IEnumerable<string> Points(IEnumerable<XyPair> points, bool magnitude = false)
        {
            // With magnitude set, (0.5, -0.04) becomes "0.5 0.04", so a curve can be matched
            // against one that kept only the size of each value.
            return points.Select(p => $"{p.X} {(magnitude ? Math.Abs(p.Y) : p.Y)}");
        }

        [Fact]
        public void TympanometryReflexAndTubeFunctionComeBackForTheEar()
        {
            var session = new Session();
            var tympanogram = Tympanogram(Ear.Right);
            var growth = ReflexGrowth();
            var intact = EtfIntact();
            var perforated = EtfPerforated();
            // The left-ear tympanogram is the one test that should not come back, so the read-back
            // test checks for exactly one DiagnosticTympanometry, and every test read back must be
            // for the right ear.
            session.Add(new Test[] { tympanogram, growth, intact, perforated, Tympanogram(Ear.Left) });

            var blob = ImpedanceDataConverter.GetBlob(ImpedanceDataConverter.CreateFormat500(session, Ear.Right));
            var read = ImpedanceDataConverter.GetTests(ImpedanceDataConverter.Deserialize(blob), Created, Ear.Right, true);

            // Comparing ear and date as one array checks both values with a single assertion for
            // each test.
            Assert.All(read, t => Assert.Equal(new object[] { Ear.Right, Created }, new object[] { t.Ear, t.CreationDate }));
            var readTympanogram = read.OfType<DiagnosticTympanometry>().Single();
            var line = tympanogram.Lines.Single();
            var readLine = readTympanogram.Lines.Single();
            Assert.Equal(Points(line.XyPairs), Points(readLine.XyPairs));
            Assert.Equal(new object[] { ProbeTone.Hz226, OnOff.On, 1.2, 0.8, -10 },
                new object[] { readTympanogram.ProbeTone, readTympanogram.BaselineStatus, readTympanogram.EarCanalVolumeOrC1, readLine.PeakCompliance, readLine.PeakPressure.Value });

            // The reflex comes back as its growth test's one marked reflex; the standard keeps a
            // deflection's size, not its sign.
            var readGrowth = read.OfType<ReflexGrowthTympanometry>().Single();
            var readReflex = readGrowth.Reflexes.Single();
            Assert.Equal(Points(growth.Reflexes.Single().XyPairs, true), Points(readReflex.XyPairs));
            Assert.Equal(new object[] { ProbeTone.Hz226, StimulusEarStatus.Ipsilateral, Stimulus.Tone1000Hz, -10, 95.0, ReflexTestResults.Yes },
                new object[] { readGrowth.ProbeTone, readGrowth.StimulusEarStatus, readReflex.Activator, readGrowth.Pressure.Value, readReflex.SelectedTrace.Intensity.Value, readReflex.SelectedTrace.ReflexResult });

            var readIntact = read.OfType<EtfIntactTympanometry>().Single();
            Assert.Equal(intact.Lines.Select(l => Points(l.XyPairs)), readIntact.Lines.Select(l => Points(l.XyPairs)));
            Assert.Equal(new object[] { 0, 1.1 }, new object[] { readIntact.StartPressure.Value, readIntact.EarCanalVolumeOrC1 });

            var readPerforated = read.OfType<EtfPerforatedTympanometry>().Single();
            Assert.Equal(Points(perforated.XyPairs), Points(readPerforated.XyPairs));
            Assert.Equal(new[] { 250, 120 }, new[] { readPerforated.OpenPressure1.Value, readPerforated.ClosePressure1.Value });
        }

        [Fact]
        public void ATympStarTestWithTheOriginalBaselineExportsTheSameTwiceAndKeepsItsCurve()
        {
            var tympanogram = Tympanogram(Ear.Right);
            tympanogram.OriginatingDevice = TympanometerTypes.TympStar;
            tympanogram.OrigBaselineStatus = OnOff.On;
            var line = tympanogram.Lines.Single();
            tympanogram.Remove(line);
            line.PressureRate = PressureRate._200DaPaSec;
            tympanogram.Add(line);
            // The points are copied before the export so that the assertion below can show the
            // export did not change the line in memory.
            var stored = Points(line.XyPairs).ToList();
            var session = new Session();
            session.Add(new Test[] { tympanogram });

            var first = Encoding.UTF8.GetString(ImpedanceDataConverter.GetBlob(ImpedanceDataConverter.CreateFormat500(session, Ear.Right)));
            var second = Encoding.UTF8.GetString(ImpedanceDataConverter.GetBlob(ImpedanceDataConverter.CreateFormat500(session, Ear.Right)));

            // Both exports come from the same session, so any difference would mean the first
            // export changed the tympanogram.
            Assert.Equal(first, second);
            Assert.Equal(stored, Points(line.XyPairs));
        }

        [Fact]
        public void TubeFunctionWithoutCanalVolumeAndReflexWithoutProbeToneLoseNoTests()
        {
            var session = new Session();
            var intact = EtfIntact();
            session.Add(new Test[] { Tympanogram(Ear.Right), ReflexGrowth(), intact });
            // The measurement is edited after it is built and before it is serialized, so the
            // reader meets fields that are missing.
            var measurement = ImpedanceDataConverter.CreateFormat500(session, Ear.Right);
            // Another module leaves out the tube-function test's canal volume and a reflex's probe frequency.
            measurement.EustachianTubeFunctionIntactEarDrumTest.CanalVolume = null;
            measurement.ReflexTest.Single().ImpedanceMeasurementCondition.ProbeFrequency = null;

            // The tympanogram and the intact-eardrum curves must still come back even though the
            // canal volume and the probe frequency are null.
            var read = ImpedanceDataConverter.GetTests(ImpedanceDataConverter.Deserialize(ImpedanceDataConverter.GetBlob(measurement)), Created, Ear.Right, true);

            Assert.Single(read.OfType<DiagnosticTympanometry>());
            Assert.Equal(intact.Lines.Select(l => Points(l.XyPairs)), read.OfType<EtfIntactTympanometry>().Single().Lines.Select(l => Points(l.XyPairs)));
        }

        [Fact]
        public void AGrowthTestWithNoMarkedReflexTakesTheSignalLevelOfItsHighestTracedReflex()
        {
            var growth = ReflexGrowth();
            // Once the only traced reflex is unmarked and a reflex with no trace is added, no
            // reflex is marked; the expected 95 is the traced reflex's 95 dB.
            growth.Reflexes.Single().Marked = false;
            // A reflex run that recorded no trace.
            growth.AddReflexes(new[] { new ReflexThresholdTympanometry { Ear = Ear.Right, Activator = Stimulus.Tone1000Hz, ProbeTone = ProbeTone.Hz226 } });
            var session = new Session();
            session.Add(new Test[] { Tympanogram(Ear.Right), growth });

            var measurement = ImpedanceDataConverter.CreateFormat500(session, Ear.Right);

            // The signal level is a decimal, so the expected value is written as 95m.
            Assert.Equal(95m, measurement.ReflexTest.Single().ImpedanceMeasurementCondition.SignalLevel);
        }

        [Fact]
        public void AThinnedTubeFunctionCurveKeepsItsPointsInTimeOrderWithAMarkerAfterTheLastKeptPoint()
        {
            // 302 points 10 ms apart are thinned to every second one, so the last kept point is at 3 s.
            var etf = new EtfPerforatedTympanometry { Ear = Ear.Right, OpenPressure1 = new Pressure(250), OpenTime1 = new Millisecond(3010) };
            // Point i has X = i / 100 seconds, so the points run from 0 to 3.01 s, 10 ms apart.
            etf.Add(Enumerable.Range(0, 302).Select(i => new XyPair(i / 100.0, i)).ToArray());

            var session = new Session();
            session.Add(new Test[] { etf });

            var times = ImpedanceDataConverter.CreateFormat500(session, Ear.Right).EustachianTubeFunctionPerforatedEarDrumTest.PressurePoint.Select(p => p.Time).ToList();

            // The last time, 3.01, comes after the last kept point at 3.00. It equals OpenTime1
            // (3010 ms) and also the last input point's X.
            Assert.Equal(new[] { 0m, 3.01m }, new[] { times.First(), times.Last() });
            // Sorting the times must leave them unchanged, which shows that the marker is not
            // placed out of time order.
            Assert.Equal(times.OrderBy(t => t), times);
        }
    }
}
