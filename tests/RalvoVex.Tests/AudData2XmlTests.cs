/*
 * Checks the AudData2 XML conversion in both directions. A session built in code is written to an
 * XDocument and read back. A minimal hand-built XML tree checks which block high-frequency
 * recordings are read from. Noise-monitoring custom data are parsed under a comma-decimal culture.
 * Each test builds its own input, so the tests share no state and can run in any order.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using TestSupport;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Xunit;
using ConductionType = ValbeLia.GaldaLin.Domain.Model.ConductionType;
using MeasurementType = ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType;

namespace RalvoVex.Tests
{
    public class AudData2XmlTests
    {
        /// <summary>
        /// A static constructor runs once, before the class is first used, so the registration is
        /// in place before any test method runs.
        /// </summary>
        static AudData2XmlTests() => MonoWpfTypes.Register();

        [Fact]
        public void SessionWrittenAsAudData2ReadsBackWithItsMaskedAndUnmaskedThresholds()
        {
            var session = new SuiteSession();
            var audiogram = new SoundAudiometry(TestType.PureToneLowFrequency) { Ear = Ear.Right, TransmissionMedium = ConductionType.Air, Assist = Assist.Unaided, Purpose = MeasurementType.HearingLevel };
            audiogram.Add(new SoundAudiometryDetail(CompletionStatus.Successful, Ear.Right, FrequencyUtil.F1000, new Decibel(20), null, ConductionType.Air, TestType.PureToneLowFrequency));
            // The 2000 Hz point carries both thresholds, so the masked value 60 must also survive
            // the round trip.
            audiogram.Add(new SoundAudiometryDetail(CompletionStatus.Successful, Ear.Right, FrequencyUtil.F2000, new Decibel(45), new Decibel(60), ConductionType.Air, TestType.PureToneLowFrequency));
            session.Add(audiogram);

            var xml = AudData2Converter.ToXDocument(session);
            // Single also asserts that the document yields exactly one session.
            var read = AudData2Converter.ToSessions(xml).Single();

            // The name is built from the root's own namespace because every element of the written
            // document sits in that namespace, so a bare "TestName" would match nothing.
            Assert.Equal("Tone", xml.Descendants(xml.Root.Name.Namespace + "TestName").Single().Value);
            var readAudiogram = Assert.IsType<SuiteSoundAudiometry>(read.Tests.Single());
            // Boxing the five values of different enum types into object arrays lets one assertion
            // compare them all.
            Assert.Equal(new object[] { TestType.PureToneLowFrequency, Ear.Right, ConductionType.Air, Assist.Unaided, MeasurementType.HearingLevel },
                new object[] { readAudiogram.TestType, readAudiogram.Ear, readAudiogram.TransmissionMedium, readAudiogram.Assist, readAudiogram.Purpose });
            // The NaN in the expected tuple still matches because double.Equals treats NaN as
            // equal to itself, unlike the == operator.
            Assert.Equal(new[] { (1000.0, 20.0, double.NaN), (2000.0, 45.0, 60.0) },
                readAudiogram.TestDetails.Select(d => ((double)d.Frequency, (double)d.TestEarThreshold, (double)d.MaskingEarThreshold)));
            Assert.All(readAudiogram.TestDetails, d => Assert.Equal(CompletionStatus.Successful, d.CompletionStatus));
        }

        [Fact]
        public void HighFrequencyThresholdsAreReadWhenThePureToneDataHoldsNoRecordings()
        {
            XNamespace ns = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";
            // One left-ear, air-conducted point: heard at 35 at 10000 Hz.
            var tone = new XElement(ns + "Tone", new XElement(ns + "Earside", "Left"), new XElement(ns + "ConductionTypes", "AC"),
                new XElement(ns + "TonePoint", new XElement(ns + "Frequency", "10000"), new XElement(ns + "StatusUT", "Heard"),
                    new XElement(ns + "IntensityUT", "35"), new XElement(ns + "Transducer", "HDA300")));
            // The PureTone block has a Data element but no recordings, so the only threshold lives
            // under HighFrequency/Data/RecordedData/Measured.
            var root = new XElement(ns + "AudData", new XElement(ns + "Session",
                new XElement(ns + "PureTone", new XElement(ns + "Data")),
                new XElement(ns + "HighFrequency", new XElement(ns + "Data", new XElement(ns + "RecordedData", new XElement(ns + "Measured", tone))))));

            // IsAssignableFrom also accepts subtypes of SoundAudiometry, which IsType would
            // reject.
            var audiogram = Assert.IsAssignableFrom<SoundAudiometry>(AudData2Converter.FindAudiometries(root).Single());

            // The test type is expected to come from the block the point was found in, not from
            // the Tone element.
            Assert.Equal((TestType.PureToneHighFrequency, Ear.Left), (audiogram.TestType, audiogram.Ear));
            Assert.Equal((10000.0, 35.0), audiogram.TestDetails.Select(d => ((double)d.Frequency, (double)d.TestEarThreshold)).Single());
        }

        [Fact]
        public void NoiseMonitoringReadsDotDecimalsOnACommaLocaleAndAveragesShorterThanTheLimits()
        {
            var automated = new XElement("AutomatedAudiometry",
                new XElement("CustomData", new XAttribute("Name", "NoiseLimits"), new XAttribute("Value", "500:40.5|1000:42")),
                new XElement("CustomData", new XAttribute("Name", "NoiseLevelAverages"), new XAttribute("Value", "500:30.5")),
                new XElement("CustomData", new XAttribute("Name", "NoiseLevelMax"), new XAttribute("Value", "MaxLimit:85.5|ExceededMaxPercent:12.5")));
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so parsing "40.5" with the current
            // culture would go wrong; this catches any culture-dependent parsing.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var noise = AudData2Converter.FindAmtasNoiseMonitoring(automated);

                Assert.Equal(new[] { 40.5, 42 }, noise.Limits.Select(l => l.Limit));
                Assert.Equal((30.5, 40.5), noise.AverageNoiseLevels.Select(a => (a.Measured, a.Limit)).Single());
                // The MaxLimit and ExceededMaxPercent keys are expected in MaxLimit and
                // MaxPercent.
                Assert.Equal((85.5, 12.5), (noise.MaxLimit, noise.MaxPercent));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave the changed
                // culture on the thread for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
