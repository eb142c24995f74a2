/*
 * Tests the configuration queries against an IxtadorAudConfiguration that is either deserialized
 * from a small XML document or built by hand with sections left out. The XML gives each range its
 * own channel levels and start frequency, so a query that reads the wrong range gets a wrong
 * number. The hand-built objects check three things: a missing section raises an exception whose
 * fixed message names the missing node type, some lookups return null instead, and patient
 * response validation flags or throws only when asked.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ShelbyConfigData.Queries;
using Xunit;

namespace ShelbyConfigData.Tests
{
    public class ConfigurationQueriesTests
    {
        /// <summary>
        /// All values differ by channel and by range. For example, High must give Ch1 50, Ch2 25
        /// and a 8000 Hz start.
        /// </summary>
        private const string ConfigurationXml = @"<IxtadorAudConfiguration>
  <AudTestProtocol>
    <ToneSettings>
      <Ch1Default><Input>Tone</Input><FullHzLevel>40</FullHzLevel><HighHzLevel>50</HighHzLevel><StandardHzLevel>30</StandardHzLevel></Ch1Default>
      <Ch2Default><Input>NbNoise</Input><FullHzLevel>20</FullHzLevel><HighHzLevel>25</HighHzLevel><StandardHzLevel>10</StandardHzLevel></Ch2Default>
      <StartFrequency><FullHz>1000</FullHz><HighHz>8000</HighHz><StandardHz>500</StandardHz></StartFrequency>
    </ToneSettings>
  </AudTestProtocol>
</IxtadorAudConfiguration>";

        private static IxtadorAudConfiguration ReadConfiguration()
        {
            using (var reader = new StringReader(ConfigurationXml))
            {
                // XmlSerializer maps the element names onto the configuration's properties; the
                // cast is needed because Deserialize returns object.
                return (IxtadorAudConfiguration)new XmlSerializer(typeof(IxtadorAudConfiguration)).Deserialize(reader);
            }
        }

        private static void AssertMissingNode(string node, Action query)
        {
            // Assert.Throws matches the exact type Exception, so a derived exception type would
            // fail the test.
            var ex = Assert.Throws<Exception>(query);
            Assert.Equal($"Configuration error: Missing {node} node.", ex.Message);
        }

        [Theory]
        [InlineData(RangeType.Full, 40, 20, 1000)]
        [InlineData(RangeType.High, 50, 25, 8000)]
        [InlineData(RangeType.Standard, 30, 10, 500)]
        public void ToneLevelsAndStartFrequencyFollowTheRange(RangeType range, int ch1Level, int ch2Level, int startHz)
        {
            var config = ReadConfiguration();

            Assert.Equal(ch1Level, config.GetToneCh1Level(range));
            Assert.Equal(ch2Level, config.GetToneCh2Level(range));
            Assert.Equal(startHz, config.GetToneStartFrequency(range));
        }

        [Fact]
        public void MissingSectionsThrowAConfigurationError()
        {
            var empty = new IxtadorAudConfiguration();

            AssertMissingNode("ToneSettingsType", () => empty.GetToneSettings());
            // The speech lookup is expected to fail on the missing tone settings node, not on a
            // speech node.
            AssertMissingNode("ToneSettingsType", () => empty.GetSpeechSetting());
            AssertMissingNode("DeviceSettingsType", () => empty.GetDeviceSettings());
            AssertMissingNode("SecurityType", () => empty.GetSecurityType());
            // A null configuration gives the same error rather than a NullReferenceException,
            // which is possible only because the query is an extension method.
            AssertMissingNode("DeviceSettingsType", () => ((IxtadorAudConfiguration)null).GetDeviceSettings());
            AssertMissingNode("PrintType",
                () => new IxtadorAudConfiguration { DeviceSettings = new DeviceSettingsType() }.GetPrintType());
        }

        [Fact]
        public void MissingSpeechSettingsGiveNullBesideToneSettings()
        {
            var config = new IxtadorAudConfiguration
            {
                AudTestProtocol = new AudTestProtocolType { ToneSettings = new ToneSettingsType() }
            };

            // Once tone settings exist, the speech, favourite list and auto-frequency lookups
            // return null instead of throwing.
            Assert.Null(config.GetSpeechSetting());
            Assert.Null(config.GetSpeechFavoriteList());
            Assert.Null(config.GetToneAutoFrequencyType());
        }

        [Fact]
        public void ZeroPatientResponsesAreOnlyFlagged()
        {
            var config = new IxtadorAudConfiguration { DeviceSettings = new DeviceSettingsType() };

            // A freshly built DeviceSettingsType yields PatientResponseType.Zero.
            Assert.Equal(PatientResponseType.Zero, config.GetPatientResponseType());
            // A true condition returns 1 and a false one returns 0. The condition throws, with the
            // given name in the message, only when the third argument is also true.
            Assert.Equal(1, config.ValidateIt(true, "PatientResponseType"));
            Assert.Equal(0, config.ValidateIt(false, "PatientResponseType", true));
            var ex = Assert.Throws<Exception>(() => config.ValidateIt(true, "PatientResponseType", true));
            Assert.Equal("Configuration problem: PatientResponseType", ex.Message);
        }
    }
}
