/*
 * Checks that OAE screener test records survive a write to XML and a read back through the joined
 * OAE and core object factories. Fill puts the same base values, two frequency labels and two
 * result rows into any test. AssertSameBase compares them after the round trip. Each test then
 * adds the fields and version handling of its own record type.
 */
using TestSupport;
using System;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorOAEScreener;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using Xunit;

namespace IXTADOROAEScreener.Tests
{
    public class OaeTestRoundTripTests
    {
        /// <summary>
        /// The static constructor runs once before the class's first test, so registration happens
        /// before any serializer is built.
        /// </summary>
        static OaeTestRoundTripTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Writes the test and reads it back by its record name, as the suite's object factory does.
        /// </summary>
        private static T WriteAndRead<T>(T test) where T : OAEScreenerTest
        {
            var serializer = new XmlSerializer();
            test.Serialize(serializer);
            var factory = new ObjectFactory();
            factory.Add(OAEScreenerObjectFactory.Instance);
            factory.Add(CoreObjectFactory.Instance);
            // The XML is printed to text and parsed again, so reading sees only what the text
            // holds, not the writer's element objects.
            var source = new ObjectSource(new XmlDeserializer(XElement.Parse(serializer.XElement.ToString())), factory);
            Assert.True(factory.Deserialize(source, out IOAEScreenerTest read));
            // IsType fails unless the read object is exactly T, and then returns it typed.
            return Assert.IsType<T>(read);
        }

        private static void Fill(OAEScreenerTest test, Protocol protocol)
        {
            test.CreationDate = new DateTime(2024, 3, 5, 14, 30, 0);
            test.Protocol = protocol.RawData;
            test.Ear = Ear.Left;
            test.Id = 7;
            test.InstrumentSerialNo = "ERX1234";
            test.TestStatus = TestStatus.Refer;
            test.PatientIdentifier1 = "Ann";
            // Takes the protocol's first two labels; each gets one test data row.
            foreach (var label in Protocol.ProtocolFrequencyLabelsMapper.Lookup(protocol.RawData).Take(2))
            {
                test.AddFrequencyLabel(label);
                // 8.5, -3.25 and 11.75 are exact binary fractions, so the read values can be
                // compared for exact equality after passing through text.
                test.AddTestData(new TestData { FrequencyLabel = label, L1 = 65, L2 = 55, Emission = 8.5, NF = -3.25, SNR = 11.75, Result = Result.Pass });
            }
            // The second row is set to Fail, so both Pass and Fail must be carried.
            test.TestDataList.Last().Result = Result.Fail;
        }

        private static void AssertSameBase(OAEScreenerTest written, OAEScreenerTest read)
        {
            Assert.Equal(written.CreationDate, read.CreationDate);
            Assert.Equal(written.Protocol, read.Protocol);
            Assert.Equal(Ear.Left, read.Ear);
            // Id is read back as an unsigned value, hence 7u.
            Assert.Equal(7u, read.Id);
            Assert.Equal(TestStatus.Refer, read.TestStatus);
            Assert.Equal("Ann", read.PatientIdentifier1);
            // Written as InstrumentSerialNo and compared through the text of
            // InstrumentSerialNumber.
            Assert.Equal("ERX1234", read.InstrumentSerialNumber.ToString());
            Assert.Equal(written.FrequencyLabels.Select(l => l.Label), read.FrequencyLabels.Select(l => l.Label));
            Assert.Equal(
                written.TestDataList.Select(d => (d.FrequencyLabel, d.L1, d.L2, d.Emission, d.NF, d.SNR, d.Result)),
                read.TestDataList.Select(d => (d.FrequencyLabel, d.L1, d.L2, d.Emission, d.NF, d.SNR, d.Result)));
        }

        [Fact]
        public void DpTestIsWrittenAndReadBack()
        {
            var test = new DpTest { TargetP1 = 65.5, TargetP2 = 55.25 };
            Fill(test, Protocol.DP15_12);

            var read = WriteAndRead(test);

            AssertSameBase(test, read);
            Assert.Equal(new[] { 65.5, 55.25 }, new[] { read.TargetP1, read.TargetP2 });
            // A DP record is written without a version, so it is read as 1.0 and its type follows
            // its protocol: 1.5-12 kHz is the fourth high-frequency DP type.
            Assert.Equal(TestType.DP_HF4.Value, read.TestType);
        }

        [Fact]
        public void TeTestIsWrittenAndReadBackAtTheCurrentVersion()
        {
            var test = new TeTest { TargetP = 80.5, TePeak = 12 };
            Fill(test, Protocol.TE07_40_Modified);

            var read = WriteAndRead(test);

            AssertSameBase(test, read);
            Assert.Equal(new[] { 80.5, 12 }, new[] { read.TargetP, read.TePeak });
            Assert.Equal("1.1", read.Version);
        }

        [Fact]
        public void Version10RecordStoredByProtocolMonikerIsReadWithItsRawData()
        {
            // Only the protocol's moniker and the DP type's moniker are set, rather than raw data
            // and a resolved type.
            var test = new DpTest { Protocol = Protocol.DP16_80_Modified.Moniker, TestType = TestType.DP.Moniker };

            var read = WriteAndRead(test);

            // On reading, the moniker is replaced by the protocol's raw data, the type is resolved
            // from that protocol, and the record takes the current version.
            Assert.Equal("DP*1.6-8.0", read.Protocol);
            Assert.Equal(TestType.DP_HF3.Value, read.TestType);
            Assert.Equal("1.1", read.Version);
        }
    }
}
