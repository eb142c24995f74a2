/*
 * Tests an AMTAS audiometry classification result. The result is serialized to XML, read back
 * through the audiometry round-trip reader, and its pure-tone averages and QC summary strings are
 * checked. The tests that format numbers switch the thread to the invariant culture, so the
 * decimal separator is a point. They restore the old culture in finally, so later tests see it
 * unchanged.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using TestSupport;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Xml;
using Xunit;

namespace GaldaLin.Tests
{
    public class AmtasResultTests
    {
        static AmtasResultTests() => MonoWpfTypes.Register();

        /// <summary>A made-up AMTAS result: PTAs per ear, QC indicators (value first, rank fourth) and a prediction.</summary>
        private static AudiometryClassification Result()
        {
            return new AudiometryClassification
            {
                AmtasPTAs = new[]
                {
                    new AmtasPTA { EarSide = Ear.Right, PureToneAverages = new[] { new PtaValue { Value = 32.5 }, new PtaValue { Value = 40 } } },
                    new AmtasPTA { EarSide = Ear.Left, PureToneAverages = new[] { new PtaValue { Value = 12 } } }
                },
                AmtasQcIndicators = new AmtasQcIndicators
                {
                    TimesPerTrial = new[] { 3.2, 2.5, 4.1, 0.45 }.Select(x => new QcTimePerTrial { Value = x }),
                    FalseAlarmRates = new[] { 7.6, 0, 0, 0.905 }.Select(x => new QcFalseAlarmRate { Value = x }),
                    QcFailRates = new[] { 2.0 }.Select(x => new QcFailRate { Value = x }),
                    AverageAcTestRetestDiffs = new[] { 4.4, 1, 2 }.Select(x => new QcRetestDiff { Value = x })
                },
                AmtasQcPrediction = new AmtasQcPrediction { PredictionValues = new[] { 12.4, 0.873 }.Select(x => new QcPredictionValue { Value = x }) }
            };
        }

        /// <summary>
        /// The PTAs are checked per ear after the result is read back, and the QC strings are built
        /// from the read copy.
        /// </summary>
        [Fact]
        public void StoredResultGivesItsPtasAndQcSummary()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var serializer = new XmlSerializer();
                Result().Serialize(serializer);

                // Reading borrows the shared reader, which combines the core and audiometry object
                // factories.
                var read = AudiometryRoundTripTests.Read<AudiometryClassification>(XElement.Parse(serializer.XElement.ToString()));

                Assert.Equal(new[] { 32.5, 40 }, read.AmtasPTAs.Single(x => Equals(x.EarSide, Ear.Right)).PureToneAverages.Select(x => x.Value));
                Assert.Equal(12, read.AmtasPTAs.Single(x => Equals(x.EarSide, Ear.Left)).PureToneAverages.Single().Value);
                // A value with a fourth entry carries its rank as a percentile; fewer entries give the value alone.
                Assert.Equal("3.2 (45 %ile)", read.GetTimesPerTrialString());
                // 7.6 is shown as the whole number 8, while the fourth entry, 0.905, is shown as
                // 90, not 91.
                Assert.Equal("8 (90 %ile)", read.GetFalseAlarmRateString());
                Assert.Equal("2", read.GetQcFailRateString());
                // The retest differences have only three entries, so 4.4 is shown alone, rounded
                // to 4.
                Assert.Equal("4", read.GetAverageAcTestRetestDiffString());
                // Prediction values hold only two entries, and the second, 0.873, still gives the
                // 87 shown as its rank.
                Assert.Equal("12 (87 %ile)", read.GetPredictedAverageAbsoluteDiffString());
                // No air-bone gap was set, so its string is empty.
                Assert.Equal(string.Empty, read.GetAirBoneGapString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DisposingACloneLeavesTheOriginalResultWhole()
        {
            var result = Result();
            ((AudiometryClassification)result.Clone()).Dispose();

            // The clone was disposed just above; serializing the original now shows that its PTAs
            // and QC lists survived.
            var serializer = new XmlSerializer();
            result.Serialize(serializer);
            var read = AudiometryRoundTripTests.Read<AudiometryClassification>(XElement.Parse(serializer.XElement.ToString()));

            Assert.Equal(new[] { 32.5, 40 }, read.AmtasPTAs.Single(x => Equals(x.EarSide, Ear.Right)).PureToneAverages.Select(x => x.Value));
            Assert.Equal(new[] { 3.2, 2.5, 4.1, 0.45 }, read.AmtasQcIndicators.TimesPerTrial.Select(x => x.Value));
        }

        [Fact]
        public void TimePerTrialShowsATenthOnlyWhenItIsNotZero()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                string TimePerTrial(double value) => new AudiometryClassification
                {
                    AmtasQcIndicators = new AmtasQcIndicators { TimesPerTrial = new[] { new QcTimePerTrial { Value = value } } }
                }.GetTimesPerTrialString();

                // 2.05 rounds to a zero tenth and shows as "2", while 2.5 keeps its tenth.
                Assert.Equal(new[] { "2", "2", "2.5" }, new[] { TimePerTrial(2), TimePerTrial(2.05), TimePerTrial(2.5) });
                // With no QC indicators at all, the string is empty rather than an error.
                Assert.Equal(string.Empty, new AudiometryClassification().GetTimesPerTrialString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
