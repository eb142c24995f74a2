/*
 * Checks the tympanometry display formatters and helpers with the thread culture set to invariant,
 * so decimal separators are dots on every machine. The constructor saves and replaces the current
 * culture, and Dispose restores it. Because xunit builds and disposes an instance for each fact,
 * every test runs under the invariant culture and leaves the thread as it found it. The asserts
 * pin rounding, the text markers used for missing peaks, responses and decay, the choice of reflex
 * scale, the pressure offsets per tympanometer, and label uniqueness for wide-band sub-tests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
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
    /// The display helpers for volume, pressure, peak, reflex amplitude and decay, read in the
    /// invariant culture.
    /// </summary>
    public class FormattingTests : IDisposable
    {
        static FormattingTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Field initializers run before the constructor body, so this captures the culture before
        /// the constructor replaces it.
        /// </summary>
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

        public FormattingTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        [Fact]
        public void VolumeHasOneDecimalAndPressureNone()
        {
            // A volume of 1.26 rounds to one decimal and shows as "1.3".
            Assert.Equal("1.3", 1.26.FormatEarCanalVolume());
            Assert.Equal("-15", new Pressure(-15).FormatPressure());
            // A null pressure formats to null without throwing, because the formatter is an
            // extension method that accepts a null receiver.
            Assert.Null(((Pressure)null).FormatPressure());
        }

        [Fact]
        public void A226HzAdmittanceLineWithoutPeakShowsNoPeak()
        {
            // No peak pressure is set. At 226 Hz both values show "NP". At 1000 Hz the pressure is
            // null and the compliance 0.8 is shown.
            var noPeak = new DiagnosticLine { AdmittanceStatus = AdmittanceStatus.Y, PeakCompliance = 0.8 };

            Assert.Equal("NP", noPeak.FormatTympanometryPeakPressure(ProbeTone.Hz226));
            Assert.Equal("NP", noPeak.FormatTympanometryPeakCompliance(ProbeTone.Hz226));
            Assert.Null(noPeak.FormatTympanometryPeakPressure(ProbeTone.Hz1000));
            Assert.Equal("0.8", noPeak.FormatTympanometryPeakCompliance(ProbeTone.Hz1000));
        }

        [Fact]
        public void APeakShowsItsPressureAndCompliance()
        {
            var line = new DiagnosticLine { AdmittanceStatus = AdmittanceStatus.Y, PeakPressure = new Pressure(-35), PeakCompliance = 0.74 };

            Assert.Equal("-35", line.FormatTympanometryPeakPressure(ProbeTone.Hz226));
            // A compliance of 0.74 shows as "0.7" at one decimal.
            Assert.Equal("0.7", line.FormatTympanometryPeakCompliance(ProbeTone.Hz226));
        }

        [Fact]
        public void ReflexAmplitudeIsBlankWhenMissingAndNrWithoutResponse()
        {
            // An amplitude of 0.126 shows as "0.13" at two decimals. NaN shows "NR", and null
            // gives null.
            Assert.Equal("0.13", ((double?)0.126).FormatReflexThresholdAmplitude());
            Assert.Equal("NR", ((double?)double.NaN).FormatReflexThresholdAmplitude());
            Assert.Null(((double?)null).FormatReflexThresholdAmplitude());
        }

        [Fact]
        public void AReflexMaximumTakesTheNearestScale()
        {
            // GetScaleIndex returns a position in Values, and the maximum 0.32 must select Scale6.
            Assert.Same(YAxisScaleReflex.Scale6, YAxisScaleReflex.Values.ElementAt(YAxisScaleReflex.GetScaleIndex(0.32)));
        }

        [Fact]
        public void AThresholdSeekIntensityIsMarked()
        {
            // The second constructor argument, 0.05, is not checked by these asserts.
            var trace = new Trace(new Decibel(85), 0.05);

            // Only the NrTs trace type adds "#". A null trace gives an empty string, not null.
            Assert.Equal("85#", trace.FormatReflexThresholdIntensity(TraceType.NrTs));
            Assert.Equal("85", trace.FormatReflexThresholdIntensity(TraceType.Nr));
            Assert.Equal("85", trace.FormatReflexThresholdIntensity());
            Assert.Equal(string.Empty, ((Trace)null).FormatReflexThresholdIntensity());
        }

        [Fact]
        public void DecayTimeIsInSecondsNoWithoutHalfDecayAndNaWithoutValue()
        {
            // 5600 ms shows as "6", that is 5.6 seconds rounded. int.MinValue shows "NO" and a
            // null value "NA".
            Assert.Equal("6", new Millisecond(5600).FormatFiftyPercentDecayTime());
            Assert.Equal("NO", new Millisecond(int.MinValue).FormatFiftyPercentDecayTime());
            Assert.Equal("NA", ((Millisecond)null).FormatFiftyPercentDecayTime());
        }

        [Fact]
        public void OnlyTympStarPressuresAreOffsetByRateAndDirection()
        {
            // TympStar at 600 daPa/s, positive to negative, gives an offset of 25. At 200 daPa/s,
            // negative to positive, it gives -5. At 12.5 daPa/s it gives 1, and at 400 daPa/s it
            // gives 0. TympStarPro gives 0 even at 600 daPa/s.
            Assert.Equal(25, Util.GetTympPressureOffset(TympanometerTypes.TympStar, PressureRate._600DaPaSec, SweepDirection.PositiveToNegative));
            Assert.Equal(-5, Util.GetTympPressureOffset(TympanometerTypes.TympStar, PressureRate._200DaPaSec, SweepDirection.NegativeToPositive));
            Assert.Equal(1, Util.GetTympPressureOffset(TympanometerTypes.TympStar, PressureRate._12Point5DaPaSec, SweepDirection.PositiveToNegative));
            Assert.Equal(0, Util.GetTympPressureOffset(TympanometerTypes.TympStar, PressureRate._400DaPaSec, SweepDirection.PositiveToNegative));
            Assert.Equal(0, Util.GetTympPressureOffset(TympanometerTypes.TympStarPro, PressureRate._600DaPaSec, SweepDirection.PositiveToNegative));
        }

        [Fact]
        public void EveryWideBandSubTestInTheSelectionListHasItsOwnLabel()
        {
            var labels = WideBandSubTestType.SubTestTypesTuples.Select(t => t.Item1.ToString()).ToList();

            // The count of distinct labels must equal the count of all labels, so no two sub-tests
            // may share a label.
            Assert.Equal(labels.Count, labels.Distinct().Count());
        }
    }
}
