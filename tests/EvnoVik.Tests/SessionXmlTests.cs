using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace EvnoVik.Tests
{
    public class SessionXmlTests
    {
        [Fact]
        public void SessionXmlLoadsIntoAudSessionAndSavesBack()
        {
            var client = Client.Deserialize(SessionSample.Xml);

            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", client.GUID);
            Assert.Equal(GenderType.Female, client.Gender);
            Assert.Equal("1984-03-07", client.DateOfBirth);
            var session = Assert.Single(client.Sessions.AudSession);
            Assert.Equal(new DateTime(2021, 3, 4, 10, 20, 30), session.CreatedDate);
            Assert.Equal("AudioStar Pro", session.DeviceInfo.DeviceName);
            Assert.Equal(new DateTime(2020, 3, 14), session.DeviceInfo.LastCalDate);
            Assert.Equal(TransducerType.Bone, session.DeviceInfo.Transducers.Transducer.Single(t => t.GUID == "t-bone").Type);
            Assert.Equal(new[] { 500, 1000, 2000 }, session.AudSettings.PTAFrequenciesAC);
            Assert.Equal(StengerType.Plus, session.AudData.PureToneData.Stenger);
            var test = Assert.Single(session.AudData.PureToneData.PureToneTest);
            Assert.Equal(AudTestType.HL, test.TestType);
            Assert.Equal(5, test.AudMeasurementConditions.Count);
            Assert.Equal(17, test.AudTonePoint.Count);
            var masked = test.AudTonePoint.Single(p => p.AudMeasConditionGUID == "c-r-acm");
            Assert.True(masked.MaskingLevelSpecified);
            Assert.Equal(60, masked.MaskingLevel);
            Assert.Equal(SpeechTestType.WRS, session.AudData.SpeechData.SpeechTest[1].TestType);
            Assert.Equal("bean", session.AudData.SpeechData.SpeechTest[1].SpeechResultPoint[0].Track[0].Word[0].Text);
            Assert.True(session.AudData.HasPureToneData);
            Assert.True(session.AudData.HasSpeechData);
            Assert.True(session.HasAutomatedAudiometryData);
            Assert.True(session.AutomatedAudiometry.HasData);
            Assert.True(session.HasData);

            var saved = XDocument.Parse(client.Serialize());
            var savedSession = saved.Root.Element("Sessions").Element("AudSession");
            Assert.Equal("2021-03-04T10:20:30", savedSession.Attribute("CreatedDate").Value);
            Assert.Equal("t-phone", savedSession.Element("DeviceInfo").Element("Transducers").Element("Transducer").Attribute("GUID").Value);
            Assert.Equal("HL", savedSession.Element("AudData").Element("PureToneData").Element("PureToneTest").Attribute("TestType").Value);
            Assert.Equal("c-r-acm", savedSession.Descendants("AudMeasurementConditions").ElementAt(1).Attribute("GUID").Value);
            Assert.Equal("NarrowBandNoise", savedSession.Descendants("AudMeasurementConditions").ElementAt(1).Element("MaskingSignalType").Value);
            Assert.Equal(new[] { "500", "1000", "2000" }, savedSession.Element("AudSettings").Element("PTAFrequenciesAC").Elements("Frequency").Select(e => e.Value));
            // The automated results are written back as they were read.
            Assert.Equal("25", savedSession.Element("AutomatedAudiometry").Descendants("AudTonePoint").Single().Element("StimulusLevel").Value);
            Assert.Equal("AMTAS", savedSession.Element("AutomatedAudiometry").Attribute("ApplicationID").Value);

            var reloaded = AudSession.Deserialize(session.Serialize());
            Assert.Equal(17, reloaded.AudData.PureToneData.PureToneTest[0].AudTonePoint.Count);
            Assert.Equal("Reliable responses.", reloaded.AudData.Comment);
            Assert.True(AudSession.Deserialize("<AudSession><Broken></AudSession>", out var broken) == false && broken == null);
        }

        [Fact]
        public void SessionWithoutRecordedTestsHasNoData()
        {
            var session = new AudSession { AudData = new AudSessionAudData { PureToneData = new PureToneData() } };
            session.AudData.PureToneData.PureToneTest.Add(new PureToneDataPureToneTest());

            Assert.False(session.AudData.HasPureToneData);
            Assert.False(session.HasAutomatedAudiometryData);
            Assert.False(session.HasData);
        }
    }
}
