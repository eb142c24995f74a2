/*
 * Writes the sample client through Spirit_I_DataWriter and checks the namespaced output. The
 * checks cover the root's child order, the session header and report, how tone points are grouped,
 * merged and filtered per ear and conduction, the speech entries and the automated block. The
 * second test edits the WRS points before writing, to check that each distinct transducer gets
 * exactly one WRS entry. Both tests call MountainTimeZone.Provide first and give the writer the
 * same time text.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TestSupport;
using Xunit;

namespace EvnoVik.Tests
{
    public class SpiritIDataWriterTests
    {
        private static readonly XNamespace Ns = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";

        [Fact]
        public void SessionIsWrittenInTheSpiritILayout()
        {
            MountainTimeZone.Provide();
            var client = Client.Deserialize(SessionSample.Xml);

            var writer = new Spirit_I_DataWriter(client, "2021-03-04T10:20:30-07:00");
            // The writer is exercised through SaveToFile, so the output is read back from a
            // temporary file. The file is deleted before any assertion can fail and leave it
            // behind.
            var file = Path.GetTempFileName();
            writer.SaveToFile(file);
            var root = XDocument.Load(file).Root;
            File.Delete(file);

            Assert.Equal(Ns + "Client", root.Name);
            Assert.Equal(new[] { "Guid", "FirstName", "LastName", "Id", "Gender", "DateOfBirth", "Session" }, root.Elements().Select(e => e.Name.LocalName));
            var session = root.Element(Ns + "Session");
            // The device's own time wins over the computer time converted to Mountain time.
            Assert.Equal("2021-03-04T10:20:30", session.Attribute("Created").Value);
            // LastCalDate is rewritten from the sample's ISO form to month/day/year.
            Assert.Equal("03/14/2020", session.Element(Ns + "DeviceInfo").Element(Ns + "LastCalDate").Value);
            Assert.Equal("LIC-7", session.Element(Ns + "DeviceInfo").Element(Ns + "LicenseNumber").Value);
            // ModuleVersion is taken from the device's firmware version.
            Assert.Equal("2.1.0", session.Element(Ns + "Module").Attribute("ModuleVersion").Value);
            Assert.StartsWith("Reliable responses.", session.Element(Ns + "Report").Value);
            // The report starts with the session comment, followed by text derived from the PTA
            // frequency weights; 2000 Hz with weight 1 is one of those lines.
            Assert.Contains("Frequency = 2000, WeightingFactor = 1", session.Element(Ns + "Report").Value);

            var recorded = session.Element(Ns + "PureTone").Element(Ns + "Data").Element(Ns + "RecordedData");
            // Stenger Plus is written as a sign.
            Assert.Equal("+", recorded.Element(Ns + "Stenger").Value);
            var tones = recorded.Elements(Ns + "Measured").Select(m => m.Element(Ns + "Tone")).ToList();
            // The sample has five conditions but produces only four tone blocks, because the
            // masked right air condition is folded into Right AC. The blocks follow the order of
            // the conditions.
            Assert.Equal(new[] { "Right AC", "Right FF", "Left AC", "Left BC" },
                tones.Select(t => t.Element(Ns + "Earside").Value + " " + t.Element(Ns + "ConductionTypes").Value));
            var rightAir = tones[0];
            Assert.Equal("35", rightAir.Element(Ns + "PTAValue").Value);
            // NarrowBandNoise from the masked condition is written as NB.
            Assert.Equal("NB", rightAir.Element(Ns + "SignalTypeMasking").Value);
            // The masked 2000 Hz point hides the unmasked one and fills the masked (MT) fields.
            var points2000 = rightAir.Elements(Ns + "TonePoint").Where(p => p.Element(Ns + "Frequency").Value == "2000").ToList();
            Assert.Equal("55", Assert.Single(points2000).Element(Ns + "IntensityMT").Value);
            Assert.Equal("60", points2000[0].Element(Ns + "IntensityMTMasked").Value);
            // The unmasked level of the merged point holds int.MinValue.
            Assert.Equal(int.MinValue.ToString(), points2000[0].Element(Ns + "IntensityUT").Value);
            // The point's transducer GUID is replaced by that transducer's name.
            Assert.Equal("TDH39", points2000[0].Element(Ns + "Transducer").Value);
            // The black sound-field point at 500 Hz is dropped; the non-test-ear point is written as heard.
            var soundField = Assert.Single(tones[1].Elements(Ns + "TonePoint"));
            Assert.Equal("1000", soundField.Element(Ns + "Frequency").Value);
            Assert.Equal("Heard", soundField.Element(Ns + "StatusUT").Value);

            var speech = session.Element(Ns + "SpeechData").Descendants(Ns + "Speech").ToList();
            Assert.Equal(new[] { "SRT", "WRSS", "WRS" }, speech.Select(s => s.Element(Ns + "MeasurementType").Value));
            // 15 is 60 % of 25 words, which are the score and word count of the 50 dB WRS point.
            Assert.Equal("15", speech[1].Element(Ns + "SpeechPoint").Element(Ns + "WordsRepeatedCorrect").Value);
            Assert.NotNull(session.Element(Ns + "SpeechData").Descendants(Ns + "PhoneMultiCurve").SingleOrDefault());
            // The automated block is looked up without the namespace, so it is written outside it.
            Assert.Equal("25", session.Element("AutomatedAudiometry").Descendants("StimulusLevel").Single().Value);
        }

        [Fact]
        public void EverySpeechTransducerGetsItsOwnEntry()
        {
            MountainTimeZone.Provide();
            var client = Client.Deserialize(SessionSample.Xml);
            var wrs = client.Sessions.AudSession[0].AudData.SpeechData.SpeechTest[1].SpeechResultPoint;
            // Transducers in point order: phone, bone, phone, speaker.
            wrs[1].TransducerGuid = "t-bone";
            wrs.Add(new SpeechPointsRecord { SpeechMeasConditionGUID = "s-wrs", StimulusLevel = 60, ScorePercent = 70, TransducerGuid = "t-phone" });
            wrs.Add(new SpeechPointsRecord { SpeechMeasConditionGUID = "s-wrs", StimulusLevel = 40, ScorePercent = 50, TransducerGuid = "t-speaker" });

            // Here the output is taken from XmlDoc directly instead of from a saved file.
            var root = XDocument.Parse(new Spirit_I_DataWriter(client, "2021-03-04T10:20:30-07:00").XmlDoc.OuterXml).Root;

            var wrsEntries = root.Descendants(Ns + "Speech").Where(s => s.Element(Ns + "MeasurementType").Value == "WRS");
            // Four points give only three entries: the second phone point adds none, and the
            // entries keep the order in which each transducer first appears.
            Assert.Equal(new[] { "TDH39", "B71", "Speaker" }, wrsEntries.Select(s => s.Element(Ns + "TransducerType").Value));
        }
    }
}
