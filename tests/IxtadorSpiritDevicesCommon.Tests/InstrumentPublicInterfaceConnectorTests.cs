/*
 * Drives the instrument connector by calling its callbacks directly, as the instrument service
 * would. OnNewDataEx and OnNewData deliver session XML for a device. Well-formed data replaces
 * MostRecentSession and raises one property change. Data that does not parse raises
 * DeviceTransferError as Busy and leaves the stored session as it was. The last test checks how
 * second-generation device values map to the first-generation names that older clients know.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Instruments.Common;
using ValbeLia.PublicInterface;
using Xunit;

namespace IxtadorSpiritDevicesCommon.Tests
{
    /// <summary>
    /// The suite's connector as the instrument service calls it back: the named pipes themselves do
    /// not run here, so the callbacks are made by the test.
    /// </summary>
    public class InstrumentPublicInterfaceConnectorTests
    {
        /// <summary>
        /// A minimal session: a namespaced Client element with one child, enough to check the
        /// parsed element's name and content.
        /// </summary>
        private const string Session = "<Client xmlns=\"uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab\"><LastName>Lee</LastName></Client>";

        [Fact]
        public void ASessionThatTheServiceSendsBecomesTheMostRecentSession()
        {
            var changed = new List<string>();
            var tsp2 = new InstrumentPublicInterfaceConnector(DeviceRefType.Tsp2);
            // Only the tsp2 connector is subscribed, so the list records just its notifications.
            tsp2.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            var tympStarPro = new InstrumentPublicInterfaceConnector(DeviceRefType.TympstarPro);

            // Each connector gets data for its own device type.
            tsp2.OnNewDataEx(Session, DeviceRefType.Tsp2);
            tympStarPro.OnNewDataEx(Session, DeviceRefType.TympstarPro);

            // One delivery raises exactly one change, for the most-recent-session property.
            Assert.Equal(new[] { DeviceSource.MostRecentSessionPropertyName }, changed.ToArray());
            Assert.Equal("Lee", (string)tsp2.MostRecentSession.Elements().Single());
            Assert.Equal("Client", tympStarPro.MostRecentSession.Name.LocalName);
        }

        [Fact]
        public void DataThatIsNoXmlIsReportedAsBusyAndKeepsTheSession()
        {
            var errors = new List<SpiritInstrumentErrorTypes>();
            var connector = new InstrumentPublicInterfaceConnector(DeviceRefType.Tsp2);
            connector.DeviceTransferError += (source, error) => errors.Add(error);
            connector.OnNewDataEx(Session, DeviceRefType.Tsp2);
            // Kept to prove that later bad data leaves the very same instance in place.
            var session = connector.MostRecentSession;

            // Both inputs fail to parse: an unclosed element through one callback and plain text
            // through the other, and each gives one Busy error.
            connector.OnNewDataEx("<Client>", DeviceRefType.Tsp2);
            connector.OnNewData("no session", LanmeDex.TympStarPro);

            Assert.Equal(new[] { SpiritInstrumentErrorTypes.Busy, SpiritInstrumentErrorTypes.Busy }, errors.ToArray());
            Assert.Same(session, connector.MostRecentSession);
        }

        [Fact]
        public void ASecondGenerationInstrumentIsNamedToOldClientsByItsFirstGenerationTwin()
        {
            // The cast to int shows that the mapping also accepts a raw integer device value.
            Assert.Equal(LanmeDex.AudioStarPro, ((int)LanmeDex.AudioStarPro_2).ToIxtadorInstrumentEnum());
            Assert.Equal(LanmeDex.TympStarPro, DeviceRefType.Tsp2.ToIxtadorInstrumentEnum());
            Assert.Equal(LanmeDex.Pello_2, Instrument.Pello.ToIxtadorInstrumentEnum());
            Assert.Equal("13", Instrument.Quantec.ToInstrumentString());
        }
    }
}
