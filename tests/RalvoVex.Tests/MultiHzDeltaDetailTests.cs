/*
 * Builds a multi-Hz delta detail for the right ear and feeds it two tests in turn. The first test
 * has a 500 Hz sweep point at the standard peak pressure of -50. The second test's sweep ends at
 * -120 and has no point there. The detail must then clear its delta rather than keep the first
 * test's value.
 */
using System.Collections.ObjectModel;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.MultiHz;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Xunit;

namespace RalvoVex.Tests
{
    public class MultiHzDeltaDetailTests
    {
        static MultiHzDeltaDetailTests() => MonoWpfTypes.Register();

        [Fact]
        public void ASweepWithoutAPointAtThePeakPressureGetsNoDeltaInsteadOfTheEarlierTestsOne()
        {
            var detail = new MultiHzDeltaDetailViewModel(new TympanometryGraphConfiguration(), new SessionData(), Ear.Right);
            detail.UpdateData(Test(-50));
            // The 500 Hz sweep reads 0.4 at its start and 0.1 at -50, so the delta is 0.1 - 0.4 =
            // -0.3; rounding to six places drops floating-point noise.
            Assert.Equal(-0.3, System.Math.Round(detail.DeltaValueInCompliance, 6));

            detail.UpdateData(Test(-120));

            // No sweep point lies at -50 now, so the delta is NaN and its text is empty.
            Assert.True(double.IsNaN(detail.DeltaValueInCompliance));
            Assert.Equal(string.Empty, detail.DeltaComplianceString);
        }

        /// <summary>
        /// A 500 Hz resonance whose raw sweep ends at the given pressure; the standard peak is at -50.
        /// </summary>
        private static MultiHzTympanometry Test(int resonanceSweepEnd)
        {
            var test = new MultiHzTympanometry
            {
                StandardTympanometry = new MultiHzStandardTympanometry(),
                ResonanceTympanometry = new MultiHzResonanceTympanometry { MultiHzProbeTone = MultiHzProbeTone.Hz500 },
                Delta = new MultiHzDelta { AdmittanceStatus = AdmittanceStatus.Y }
            };
            // This peak pressure picks the sweep point that the delta is read at.
            test.StandardTympanometry.Add(new DiagnosticLine { PeakPressure = new Pressure(-50) });
            test.MultiHzRawTympanometries = new ObservableCollection<MultiHzRawTympanometry>
            {
                new MultiHzRawTympanometry
                {
                    MultiHzProbeTone = MultiHzProbeTone.Hz500,
                    XyPoints = new ObservableCollection<XyPair> { new XyPair(200, 0.4, 0), new XyPair(resonanceSweepEnd, 0.1, 0) }
                }
            };
            return test;
        }
    }
}
