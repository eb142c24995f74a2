using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ShelbyConfigData.Queries;
using Xunit;

namespace ShelbyConfigData.Tests
{
    public class ConfigurationQueriesTests
    {
        private const string ConfigurationXml = @"<IxtadorAudConfiguration>
  <AudTestProtocol>
    <ToneSettings>
      <Ch1Default><Input>Tone</Input><FullHzLevel>40</FullHzLevel><HighHzLevel>50</HighHzLevel><StandardHzLevel>30</StandardHzLevel></Ch1Default>
      <Ch2Default><Input>NbNoise</Input><FullHzLevel>20</FullHzLevel><HighHzLevel>25</HighHzLevel><StandardHzLevel>10</StandardHzLevel></Ch2Default>
      <StartFrequency><FullHz>1000</FullHz><HighHz>8000</HighHz><StandardHz>500</StandardHz></StartFrequency>
      <ViewMode>Status</ViewMode>
      <AllowMaskedUnmaskedCohabit>true</AllowMaskedUnmaskedCohabit>
      <dBStep>5</dBStep>
      <Range>High</Range>
      <PtaAcFrequencies><int>500</int><int>1000</int><int>2000</int></PtaAcFrequencies>
      <PtaBcFrequencies><int>1000</int></PtaBcFrequencies>
      <AutoFrequency><DoAutoFreq>true</DoAutoFreq><AutoFrequencyList><int>1000</int><int>2000</int></AutoFrequencyList></AutoFrequency>
    </ToneSettings>
    <SpeechSettings>
      <Ch1Default><Input>IntA</Input><Level>55</Level></Ch1Default>
      <Ch2Default><Input>SpeechNoise</Input><Level>35</Level></Ch2Default>
      <SpeechWaveSettings><Mode>TimeExpireNoScore</Mode><MsWaitForAnswer>2500</MsWaitForAnswer><SpeechWordLimit>25</SpeechWordLimit><SpeechWordLimits>10,25,50</SpeechWordLimits></SpeechWaveSettings>
      <WordListFavorites><Favorite /><Favorite /></WordListFavorites>
      <ExternalCd><string>CD 1</string></ExternalCd>
      <dBStep>2</dBStep>
      <Source>External</Source>
      <TestType>WRS</TestType>
      <AutoAdvanceWordList>true</AutoAdvanceWordList>
    </SpeechSettings>
  </AudTestProtocol>
  <DeviceSettings>
    <BoneDefault>BCForeHead</BoneDefault>
    <FreeField><FreeFieldRoutingDefault>2</FreeFieldRoutingDefault></FreeField>
    <Is24HourTime>true</Is24HourTime>
    <DateFormat>ddmmyyyy</DateFormat>
    <NumberOfPatientResponse>Two</NumberOfPatientResponse>
    <SymbolSet>UK</SymbolSet>
    <Print><PrinterSettings><Protocol>Pdf</Protocol></PrinterSettings></Print>
  </DeviceSettings>
  <Security><LoginPolicy>NameAndPasswordRequired</LoginPolicy><Users><UserType /></Users></Security>
</IxtadorAudConfiguration>";

        private static IxtadorAudConfiguration ReadConfiguration()
        {
            using (var reader = new StringReader(ConfigurationXml))
            {
                return (IxtadorAudConfiguration)new XmlSerializer(typeof(IxtadorAudConfiguration)).Deserialize(reader);
            }
        }

        private static void AssertMissingNode(string node, Action query)
        {
            var ex = Assert.Throws<Exception>(query);
            Assert.Equal($"Configuration error: Missing {node} node.", ex.Message);
        }

        [Fact]
        public void ToneQueriesReadTheToneSettings()
        {
            var config = ReadConfiguration();

            Assert.Equal(InputType.Tone, config.GetToneCh1Input());
            Assert.Equal(InputType.NbNoise, config.GetToneCh2Input());
            Assert.Equal(ToneViewModeType.Status, config.GetToneViewMode());
            Assert.True(config.AllowMaskedUnmaskedCohabit());
            Assert.Equal(5, config.GetToneDbStep());
            Assert.Equal(RangeType.High, config.GetToneFreqRange());
            Assert.Equal(new[] { 500, 1000, 2000 }, config.GetTonePtaAcFrequencies());
            Assert.Equal(new[] { 1000 }, config.GetTonePtaBcFrequencies());
            Assert.True(config.IsToneAutoHzEnabled());
            Assert.Equal(new[] { 1000, 2000 }, config.GetToneAutoFreqList());
            Assert.Null(config.GetToneDefaultSignalType());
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
        public void SpeechQueriesReadTheSpeechSettings()
        {
            var config = ReadConfiguration();

            Assert.Equal(InputType.IntA, config.GetSpeechCh1Input());
            Assert.Equal(InputType.SpeechNoise, config.GetSpeechCh2Input());
            Assert.Equal(55, config.GetSpeechCh1Level());
            Assert.Equal(35, config.GetSpeechCh2Level());
            Assert.Equal(SpeechPlayModeType.TimeExpireNoScore, config.GetSpeechPlayModeType());
            Assert.Equal(2, config.GetSpeechWaitForAnswerInSecond());
            Assert.Equal("25", config.GetSpeechSpeechWordLimit());
            Assert.Equal("10,25,50", config.GetSpeechSpeechWordLimitSettings());
            Assert.Equal(2, config.GetSpeechFavoriteList().Count());
            Assert.Equal(new[] { "CD 1" }, config.GetSpeechExternalCDNames());
            Assert.Null(config.GetSpeechNormCurves());
            Assert.Equal(SpeechViewModeType.Graph, config.GetSpeechViewMode());
            Assert.Equal(2, config.GetSpeechDbStep());
            Assert.Equal(SpeechSource.External, config.GetSpeechSource());
            Assert.Equal(SpeechFilterModeType.Linear, config.GetSpeechFilterMode());
            Assert.Equal(SpeechTestType2.WRS, config.GetSpeechTestType());
            Assert.False(config.IsSpeechAutoAdvanceOnScore());
            Assert.True(config.IsSpeechAutoAdvanceWordList());
        }

        [Fact]
        public void DeviceAndSecurityQueriesReadTheirSections()
        {
            var config = ReadConfiguration();

            Assert.Equal(BoneType.BCForeHead, config.GetBoneType());
            Assert.Equal(2, config.GetFreeFieldRoutingDefault());
            Assert.False(config.IsAssistantMonitorAToggleButton());
            Assert.True(config.Is24HourTime());
            Assert.Equal(DateFormatType.ddmmyyyy, config.GetDataTimeFormat());
            Assert.Equal(PatientResponseType.Two, config.GetPatientResponseType());
            Assert.Equal(SymbolSetType.UK, config.GetSymbolSetType());
            Assert.Null(config.GetPrintLogo());
            Assert.Equal(PrinterProtocolType.Pdf, config.GetPrinterProtocol());
            Assert.Equal(LoginPolicyEnum.NameAndPasswordRequired, config.GetLoginPolicy());
            Assert.Single(config.GetUsers());
        }

        [Fact]
        public void MissingSectionsThrowAConfigurationError()
        {
            var empty = new IxtadorAudConfiguration();

            AssertMissingNode("ToneSettingsType", () => empty.GetToneSettings());
            AssertMissingNode("ToneSettingsType", () => empty.GetSpeechSetting());
            AssertMissingNode("DeviceSettingsType", () => empty.GetDeviceSettings());
            AssertMissingNode("SecurityType", () => empty.GetSecurityType());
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

            Assert.Null(config.GetSpeechSetting());
            Assert.Null(config.GetSpeechFavoriteList());
            Assert.Null(config.GetToneAutoFrequencyType());
        }

        [Fact]
        public void ZeroPatientResponsesAreOnlyFlagged()
        {
            var config = new IxtadorAudConfiguration { DeviceSettings = new DeviceSettingsType() };

            Assert.Equal(PatientResponseType.Zero, config.GetPatientResponseType());
            Assert.Equal(1, config.ValidateIt(true, "PatientResponseType"));
            Assert.Equal(0, config.ValidateIt(false, "PatientResponseType", true));
            var ex = Assert.Throws<Exception>(() => config.ValidateIt(true, "PatientResponseType", true));
            Assert.Equal("Configuration problem: PatientResponseType", ex.Message);
        }
    }
}
