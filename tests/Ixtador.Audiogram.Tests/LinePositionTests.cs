using System.Collections.Generic;
using System.Linq;
using EvnoVik;
using EvnoVik.Queries;
using Xunit;

namespace Ixtador.Audiogram.Tests
{
    /// <summary>
    /// AudiogramLineHelper builds brushes when it loads, which Mono (no WPF) cannot do, so its line
    /// positions are taken here from the query it hands both ears to.
    /// </summary>
    public class LinePositionTests
    {
        [Fact]
        public void BothEarsLinesJoinEachEarsPoints()
        {
            var test = PureToneSample.LoadTest();

            var lines = QueryComponent.GetLinePositionsForOverlaidCharting(test, 125, 8000, false, out var duplicated).ToList();

            // Without cohabit the masked 1000 Hz point takes the unmasked one's place in each ear's air curve.
            Assert.Equal(new[] { "250,10-500,15", "500,15-1000,35", "1000,35-2000,25", "2000,25-4000,30" }, Segments(lines, EarSide.Right, false));
            Assert.Equal(new[] { "250,40-500,45", "500,45-1000,65", "1000,65-2000,55", "2000,55-4000,60" }, Segments(lines, EarSide.Left, false));
            Assert.Equal(new[] { "500,20-1000,30", "1000,30-2000,35" }, Segments(lines, EarSide.Left, true));
            Assert.Empty(duplicated);

            // With cohabit the unmasked 1000 Hz points stay on the curves too.
            var cohabiting = QueryComponent.GetLinePositionsForOverlaidCharting(PureToneSample.LoadTest(), 125, 8000, true, out _).ToList();
            Assert.Contains("1000,20-2000,25", Segments(cohabiting, EarSide.Right, false));
            Assert.Contains("1000,50-2000,55", Segments(cohabiting, EarSide.Left, false));
        }

        private static string[] Segments(IEnumerable<LinePosition> lines, EarSide side, bool bone)
        {
            return lines.Where(l => l.Side == side && l.IsBCOrBCForheadLine == bone)
                        .Select(l => $"{l.StartingPoint.X},{l.StartingPoint.Y}-{l.EndingPoint.X},{l.EndingPoint.Y}").ToArray();
        }
    }
}
