/*
 * Fills downloaded DP and TE test messages the way the device download does, passes them through
 * CortiLocator.ParseTestDataList and checks the DpTest and TeTest that come out. The checks cover
 * status, ear, targets and per-frequency data. A second test maps each raw pass code to its status
 * moniker.
 */
using TestSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Instruments.OAE.Corti;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using Xunit;

namespace ValbeLia.Instruments.OAE.Corti.Tests
{
    public class ParseTestDataListTests
    {
        /// <summary>
        /// Runs once before any test in this class, so the types are registered before any message
        /// is built.
        /// </summary>
        static ParseTestDataListTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Fills a downloaded record the way the sector parser does: raw pass code, ear character,
        /// type word, and one data message per frequency.
        /// </summary>
        private static T Record<T>(T message, int testType, char ear, int passTest, string protocol, params (string label, int p1, int p2, Result result)[] frequencies)
            where T : CortiTestMessage
        {
            message.Id = 12;
            message.testType = testType;
            message.ear = ear;
            message.PassTest = passTest;
            message.Protocol = protocol;
            message.CreationDate = new DateTime(2023, 11, 2, 9, 15, 30);
            message.InstrumentSerialNo = "ERX20517";
            // The count is taken from the tuples, so NumberFrequencies always matches the labels
            // and data messages added below.
            message.NumberFrequencies = (uint)frequencies.Length;
            foreach (var frequency in frequencies)
            {
                message.AddFrequencyLabel(frequency.label);
                // Emission, NF and SNR are fixed; only label, P1, P2 and result vary, so P1 and P2
                // can be traced to L1 and L2 on the parsed test.
                message.AddTestData(new CortiDataMessage { FrequencyLabel = frequency.label, P1 = frequency.p1, P2 = frequency.p2, Emission = 9.5, NF = -2, SNR = 11.5, Result = frequency.result });
            }
            return message;
        }

        [Fact]
        public void DownloadedRecordsBecomeDpAndTeTestsWithTheirResults()
        {
            var dp = Record(new DpTestMessage { TargetP1 = 64.8, TargetP2 = 55.1 }, 5, 'R', 1, "DP 1.5-12",
                ("1.5", 65, 55, Result.Pass), ("2.0", 65, 55, Result.Fail));
            // The TE record carries pass code -3 and ear L, which become SealError and Left; its
            // test type of -1 is never asserted.
            var te = Record(new TeTestMessage { TargetP = 83, TePeak = 4 }, -1, 'L', -3, "TE 1.5-4.0",
                ("1.5", 0, 4, Result.Error));

            var tests = CortiLocator.ParseTestDataList(new List<CortiTestMessage> { dp, te });

            var dpTest = Assert.IsType<DpTest>(tests[0]);
            Assert.Equal(TestStatus.Pass, dpTest.TestStatus);
            Assert.Equal(Ear.Right, dpTest.Ear);
            // The numeric test type 5 comes through as the string "5".
            Assert.Equal("5", dpTest.TestType);
            Assert.Equal("DP 1.5-12", dpTest.Protocol);
            Assert.Equal(new[] { 64.8, 55.1 }, new[] { dpTest.TargetP1, dpTest.TargetP2 });
            Assert.Equal("ERX20517", dpTest.InstrumentSerialNumber.ToString());
            Assert.Equal(new DateTime(2023, 11, 2, 9, 15, 30), dpTest.CreationDate);
            Assert.Equal(new[] { "1.5", "2.0" }, dpTest.FrequencyLabels.Select(l => l.Label));
            Assert.Equal(
                new[] { ("1.5", 65, 55, Result.Pass), ("2.0", 65, 55, Result.Fail) },
                dpTest.TestDataList.Select(d => (d.FrequencyLabel, d.L1, d.L2, d.Result)));
            Assert.All(dpTest.TestDataList, d => Assert.IsType<TestData>(d));

            var teTest = Assert.IsType<TeTest>(tests[1]);
            Assert.Equal(TestStatus.SealError, teTest.TestStatus);
            Assert.Equal(Ear.Left, teTest.Ear);
            Assert.Equal(new[] { 83.0, 4 }, new[] { teTest.TargetP, teTest.TePeak });
            // For a TE record the P2 level appears as L2, and emission and SNR carry through
            // unchanged.
            Assert.Equal(new[] { ("1.5", 4, Result.Error, 9.5, 11.5) }, teTest.TestDataList.Select(d => (d.FrequencyLabel, d.L2, d.Result, d.Emission, d.SNR)));
        }

        [Theory]
        [InlineData(-4, "CannotObtainingP")]
        [InlineData(-3, "SealError")]
        [InlineData(-2, "BadTest")]
        [InlineData(-1, "Disable")]
        [InlineData(0, "Refer")]
        [InlineData(1, "Pass")]
        [InlineData(2, "None")]
        public void DevicePassCodeGivesTheTestStatus(int passTest, string status)
        {
            // Only PassTest is set, and TestStatus is derived from it: -3 gives SealError and 1
            // gives Pass.
            var message = new DpTestMessage { PassTest = passTest };

            Assert.Equal(status, message.TestStatus.Moniker);
        }
    }
}
