/*
 * Feeds a value chart a DP test and then a TE test, both built by one helper with four frequency
 * labels. It checks the four norm bands the DP test gets, and that the TE test clears them.
 */
using System.Linq;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorSuiteCore.Source.Views.OAE;
using Xunit;

namespace RalvoVex.Tests
{
    public class OaeChartTests
    {
        static OaeChartTests() => MonoWpfTypes.Register();

        private static T NewTest<T>(string testType) where T : OAEScreenerTest, new()
        {
            // ShowNormData is on in both tests, so the missing TE bands come from the test type
            // and not from the flag.
            var test = new T { TestType = testType, Ear = Ear.Right, ShowNormData = true };
            // The repeated 5.0 still gives only one norm point in each band.
            foreach (var label in new[] { "1.0", "5.0", "10.0", "5.0" })
            {
                test.AddTestData(new TestData { FrequencyLabel = label, Emission = 4, NF = -10 });
            }
            return test;
        }

        [Fact]
        public void ADpTestGetsItsNormBandsAtTableAndInterpolatedFrequencies()
        {
            var chart = new ValueChartViewModel();
            chart.Update(NewTest<DpTest>(TestType.DP.Value));

            // 1.0 kHz is in the tables, 5.0 kHz lies halfway between 4.0 and 6.0, 10 kHz is past them.
            Assert.Equal(new[] { "1.0", "5.0" }, chart.FivePercentNormPoints.Select(p => p.Frequency));
            Assert.Equal(new[] { -12.05, -10.115 }, chart.FivePercentNormPoints.Select(p => System.Math.Round(p.YValue, 3)));
            Assert.Equal(new[] { -8.1, -6.885 }, chart.TenPercentNormPoints.Select(p => System.Math.Round(p.YValue, 3)));
            Assert.Equal(new[] { 4.4, -5.65 }, chart.NintyPercentNormPoints.Select(p => System.Math.Round(p.YValue, 3)));
            Assert.Equal(new[] { 7.65, -0.95 }, chart.NintyFivePercentNormPoints.Select(p => System.Math.Round(p.YValue, 3)));
            // All four labels are plotted, the 10.0 past the tables and the repeated 5.0 included.
            Assert.Equal(4, chart.ValuePoints.Count);

            // A TE test has no norms: the bands of the earlier test go.
            chart.Update(NewTest<TeTest>(TestType.TE.Value));
            Assert.Empty(chart.FivePercentNormPoints);
            Assert.Empty(chart.NintyFivePercentNormPoints);
        }
    }
}
