/*
 * Checks ImmittanceCalculator in four areas: turning a magnitude and phase into B or G, shifting a
 * line by its baseline, choosing which end of a sweep supplies the offset, and taking peak
 * immittance less that offset. It also checks the interpolating Y lookups for TSPro and TSClassic.
 * Lines are built through the Line helper, so points go in through DiagnosticLine.Add.
 */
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
    /// Values worked out by hand from the calculator's formulas: B = |Y| sin(phase),
    /// G = |Y| cos(phase), phase in degrees; the baseline offset is the component at the first or
    /// last point.
    /// </summary>
    public class ImmittanceCalculatorTests
    {
        static ImmittanceCalculatorTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Sine and cosine of 30 degrees are not exact in binary, so doubles are compared after
        /// both sides are rounded to this many decimals.
        /// </summary>
        private const int Precision = 10;

        private static DiagnosticLine Line(params XyPair[] points)
        {
            var line = new DiagnosticLine();
            line.Add(points);
            return line;
        }

        [Fact]
        public void SusceptanceAndConductanceComeFromImmittanceAndPhase()
        {
            // 2 at 30 degrees: B = 2 * 0.5 = 1, G = 2 * cos 30 = sqrt 3; Y and B/G keep the value.
            Assert.Equal(1.0, ImmittanceCalculator.GetImmittance(2, 30, AdmittanceStatus.B), Precision);
            // The square root of 3 is written to ten decimals, which matches the rounding done by
            // the precision overload.
            Assert.Equal(1.7320508076, ImmittanceCalculator.GetImmittance(2, 30, AdmittanceStatus.G), Precision);
            Assert.Equal(2.0, ImmittanceCalculator.GetImmittance(2, 30, AdmittanceStatus.Y));
            Assert.Equal(2.0, ImmittanceCalculator.GetImmittance(2, 30, AdmittanceStatus.Bg));

            // At 90 degrees the cosine is 0, so G comes out as 0 up to floating error, which is
            // why Y is rounded. X and Phase pass through unchanged.
            var converted = ImmittanceCalculator.ConvertDataPoints(new[] { new XyPair(-100, 4, 90) }, AdmittanceStatus.G).Single();
            Assert.Equal(new[] { -100.0, 0, 90 }, new[] { converted.X, System.Math.Round(converted.Y, Precision), converted.Phase });
        }

        [Theory]
        [InlineData(true, true, new[] { 0.0, 1.0 })]
        [InlineData(false, true, new[] { -1.0, 0.0 })]
        [InlineData(true, false, new[] { 1.0, 2.0 })]
        public void TspLinesAreShiftedByTheBaselineAtTheChosenEnd(bool offsetFromFirstPoint, bool baselineOn, double[] expected)
        {
            // At 90 degrees B equals the immittance: the points are B = 1 and B = 2.
            var line = Line(new XyPair(-200, 1, 90), new XyPair(200, 2, 90));

            // Baseline on and offset from the first point subtracts 1, giving 0 and 1. Baseline on
            // and offset from the last point subtracts 2, giving -1 and 0. Baseline off leaves 1
            // and 2 whichever end is chosen, and X never shifts.
            var converted = ImmittanceCalculator.ConfigureTspLineAdmittance(line, AdmittanceStatus.B, baselineOn ? OnOff.On : OnOff.Off, Ear.Right, offsetFromFirstPoint);

            Assert.Equal(expected, converted.XyPairs.Select(p => System.Math.Round(p.Y, Precision)));
            Assert.Equal(new[] { -200.0, 200.0 }, converted.XyPairs.Select(p => p.X));
        }

        [Fact]
        public void AnEmptyLineOrAMissingStatusGivesNoTspLine()
        {
            // An empty line and a null status both give null rather than a line, so callers must
            // check for null before using the result.
            Assert.Null(ImmittanceCalculator.ConfigureTspLineAdmittance(Line(), AdmittanceStatus.Y, OnOff.On, Ear.Left, true));
            Assert.Null(ImmittanceCalculator.ConfigureTspLineAdmittance(Line(new XyPair(0, 1, 0)), null, OnOff.On, Ear.Left, true));
        }

        [Theory]
        [InlineData("NegativeTail", "Hz226", 200, false)]
        [InlineData("NegativeTail", "Hz226", -200, true)]
        [InlineData("PositiveTail", "Hz226", -200, false)]
        [InlineData("PositiveTail", "Hz226", 200, true)]
        [InlineData("Auto", "Hz1000", 200, false)]
        [InlineData("Auto", "Hz226", 200, true)]
        public void EarCanalVolumeComesFromTheFirstPointUnlessTheSweepStartsOnTheTailSide(string configuration, string probeTone, double firstPressure, bool fromFirst)
        {
            // The last point mirrors the first point's pressure. Per the data, NegativeTail uses
            // the first point only when the sweep starts at -200, and PositiveTail only when it
            // starts at +200. Auto, starting at +200, uses the first point at 226 Hz and the last
            // at 1000 Hz.
            var points = new ObservableCollection<XyPair> { new XyPair(firstPressure, 0.3), new XyPair(-firstPressure, 0.9) };
            var baseline = Enumeration<BaselineConfiguration>.Convert(configuration);
            var tone = Enumeration<ProbeTone>.Convert(probeTone);

            Assert.Equal(fromFirst, ImmittanceCalculator.IsC1CalculateFromFirstPoint(points, baseline, tone));
            // GetOffsetPoint takes tone before baseline, unlike the predicate. It must return the
            // same point object the predicate chooses, which Assert.Same checks by reference.
            Assert.Same(fromFirst ? points.First() : points.Last(), ImmittanceCalculator.GetOffsetPoint(points, tone, baseline));
        }

        [Fact]
        public void PeakImmittanceIsThePeakLessTheBaselineOffset()
        {
            // First point: |Y| 0.3 at 30 degrees, so offset Y = 0.3 and offset B = 0.15.
            var points = new ObservableCollection<XyPair> { new XyPair(-200, 0.3, 30), new XyPair(0, 1.5, 30) };
            var peaks = new ObservableCollection<TympanometryPeak>
            {
                new TympanometryPeak(AdmittanceStatus.Y, new Pressure(0), 1.5, 30),
                new TympanometryPeak(AdmittanceStatus.B, new Pressure(0), 2, 30)
            };

            // With the baseline on, 1.5 less the offset 0.3 gives 1.2. With it off, the peak of
            // 1.5 is returned as is.
            Assert.Equal(1.2, ImmittanceCalculator.GetImmittance(points, peaks, AdmittanceStatus.Y, OnOff.On, ProbeTone.Hz226, BaselineConfiguration.Auto), Precision);
            Assert.Equal(1.5, ImmittanceCalculator.GetImmittance(points, peaks, AdmittanceStatus.Y, OnOff.Off, ProbeTone.Hz226, BaselineConfiguration.Auto), Precision);
            // B: 2 sin 30 = 1, less 0.3 sin 30 = 0.15.
            Assert.Equal(0.85, ImmittanceCalculator.GetImmittance(points, peaks, AdmittanceStatus.B, OnOff.On, ProbeTone.Hz226, BaselineConfiguration.Auto), Precision);
            // No G peak: 0, with no offset.
            Assert.Equal(0, ImmittanceCalculator.GetImmittance(points, peaks, AdmittanceStatus.G, OnOff.On, ProbeTone.Hz226, BaselineConfiguration.Auto));
        }

        [Fact]
        public void ALinesPeakImmittanceUsesItsPeaksAndPoints()
        {
            // These are the same numbers as above, but the line overload reads the line's own
            // points and peaks. An empty line has no Y peak and gives 0.
            var line = Line(new XyPair(-200, 0.3, 30), new XyPair(0, 1.5, 30));
            line.Add(new TympanometryPeak(AdmittanceStatus.Y, new Pressure(0), 1.5, 30));

            Assert.Equal(1.2, ImmittanceCalculator.GetImmittance(line, AdmittanceStatus.Y, OnOff.On, ProbeTone.Hz226, BaselineConfiguration.Auto), Precision);
            Assert.Equal(0, ImmittanceCalculator.GetImmittance(Line(), AdmittanceStatus.Y, OnOff.On, ProbeTone.Hz226, BaselineConfiguration.Auto));
        }

        [Fact]
        public void TheYLookupInterpolatesAndOnlyTheProAcceptsZero()
        {
            // X 5 lies halfway between Y 1 and Y 3, so both lookups give 2. X 10 hits a point
            // exactly and gives 3. At X 0 only TSPro returns the first Y, and TSClassic gives NaN.
            // Outside 0 to 20, TSPro gives NaN.
            var points = new[] { new XyPair(0, 1), new XyPair(10, 3), new XyPair(20, 4) };

            Assert.Equal(2.0, ImmittanceCalculator.GetYValueForTSPro(points, 5));
            Assert.Equal(2.0, ImmittanceCalculator.GetYValueForTSClassic(points, 5));
            Assert.Equal(3.0, ImmittanceCalculator.GetYValueForTSClassic(points, 10));
            Assert.Equal(1.0, ImmittanceCalculator.GetYValueForTSPro(points, 0));
            Assert.Equal(double.NaN, ImmittanceCalculator.GetYValueForTSClassic(points, 0));
            Assert.Equal(double.NaN, ImmittanceCalculator.GetYValueForTSPro(points, 25));
            Assert.Equal(double.NaN, ImmittanceCalculator.GetYValueForTSPro(points, -1));
        }
    }
}
