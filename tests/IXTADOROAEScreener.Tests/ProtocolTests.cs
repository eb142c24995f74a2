/*
 * Checks the frequency label table of every protocol. Each protocol except Any must find its
 * labels in rising order, and each modified protocol must share the labels of its base one.
 */
using System.Linq;
using ValbeLia.IxtadorOAEScreener;
using ValbeLia.IxtadorOAEScreener.Model;
using Xunit;

namespace IXTADOROAEScreener.Tests
{
    public class ProtocolTests
    {
        public static TheoryData<string> Protocols()
        {
            var data = new TheoryData<string>();
            // Any is left out of the theory's data.
            foreach (var protocol in Protocol.Values.Where(p => p != Protocol.Any))
            {
                data.Add(protocol.Moniker);
            }
            return data;
        }

        [Theory]
        [MemberData(nameof(Protocols))]
        public void EachProtocolFindsItsFrequencyLabelsInRisingOrder(string moniker)
        {
            var protocol = Protocol.GetValueByMoniker(moniker);

            var labels = Protocol.ProtocolFrequencyLabelsMapper.Lookup(protocol.RawData);

            Assert.NotNull(labels);
            var values = labels.Select(label => new FrequencyLabel(label).Value).ToList();
            // OrderBy is stable, so equal neighbours pass while any drop in value fails.
            Assert.Equal(values.OrderBy(v => v), values);
        }

        [Fact]
        public void ModifiedProtocolsShareTheLabelsOfTheirBaseProtocol()
        {
            foreach (var protocol in Protocol.Values.Where(p => p.HasModifiedVersion))
            {
                var modified = Protocol.GetValueByMoniker(protocol.ModifiedMoniker);
                // A modified protocol's raw data is its base raw data with each space turned into
                // '*'; both forms must look up the same labels.
                Assert.Equal(protocol.RawData.Replace(' ', '*'), modified.RawData);
                Assert.Equal(
                    Protocol.ProtocolFrequencyLabelsMapper.Lookup(protocol.RawData),
                    Protocol.ProtocolFrequencyLabelsMapper.Lookup(modified.RawData));
            }
        }
    }
}
