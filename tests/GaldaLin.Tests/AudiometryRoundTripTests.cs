/*
 * Round-trip tests for stored audiometry tests. Write serializes a test and re-parses the XML
 * text, and Read deserializes through the core and audiometry object factories together, so
 * reading starts from a fresh tree as it would from a file. The tests check values and equality
 * after reading, IsChanged before and after an edit, and older stored forms. These are version 1.0
 * pure-tone records, SpeechAudiometry records read as Speech, and QuickSin 1.1 records read into
 * group 1's calculated values.
 */
using System.Linq;
using System.Xml.Linq;
using TestSupport;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using Xunit;

namespace GaldaLin.Tests
{
    public class AudiometryRoundTripTests
    {
        static AudiometryRoundTripTests() => MonoWpfTypes.Register();

        private static XElement Write(ISerializable test)
        {
            var serializer = new XmlSerializer();
            test.Serialize(serializer);
            // Re-parsing the text gives a tree detached from the serializer, which the version
            // tests then edit freely.
            return XElement.Parse(serializer.XElement.ToString());
        }

        /// <summary>Reads a stored test back as the program does: core and audiometry object factories together.</summary>
        internal static T Read<T>(XElement element)
        {
            var factory = new ObjectFactory();
            factory.Add(CoreObjectFactory.Instance);
            factory.Add(AudiometryObjectFactory.Instance);
            // Deserialize reports success through its return value, so the assert fails the test
            // on an unreadable element instead of handing back a default.
            Assert.True(factory.Deserialize(new ObjectSource(new XmlDeserializer(element), factory), out T read));
            return read;
        }

        /// <summary>
        /// Right-ear air audiogram with two details: 1000 Hz at 20 dB without masking, and 2000 Hz
        /// at 45 dB masked at 60 dB.
        /// </summary>
        private static SoundAudiometry MaskedAirAudiogram()
        {
            var audiogram = SoundAudiometryUtil.CreateSoundAudiometry(MeasurementType.HearingLevel, ConductionType.Air, Assist.Unaided,
                Ear.Right, TestType.PureToneLowFrequency, BoneVibrator.Mastoid, new Decibel(25), new ShortText("Bench"), Stimulus.Tone);
            audiogram.ExaminerName = "Examiner";
            audiogram.OriginatingAudiometer = AudiometerType.Norrinix;
            audiogram.Add(new SoundAudiometryDetail(CompletionStatus.Successful, Ear.Right, FrequencyUtil.F1000, new Decibel(20), null, ConductionType.Air, TestType.PureToneLowFrequency));
            audiogram.Add(new SoundAudiometryDetail(CompletionStatus.Successful, Ear.Right, FrequencyUtil.F2000, new Decibel(45), new Decibel(60), ConductionType.Air, TestType.PureToneLowFrequency));
            return audiogram;
        }

        [Fact]
        public void PureToneAudiogramWithMaskingReadsBackEqualAndTracksAnEdit()
        {
            var audiogram = MaskedAirAudiogram();

            var read = Read<SoundAudiometry>(Write(audiogram));

            Assert.True(read.Equals(audiogram));
            // The masking level of 60 dB survives on the 2000 Hz detail.
            Assert.Equal(new Decibel(60), read.FindMaskingTestDetail(FrequencyUtil.F2000).MaskingEarThreshold);
            // A freshly read test starts unchanged.
            Assert.False(read.IsChanged());
            read.Add(new SoundAudiometryDetail(CompletionStatus.NoResponse, Ear.Right, FrequencyUtil.F4000, new Decibel(90), null, ConductionType.Air, TestType.PureToneLowFrequency));
            // Adding a detail marks the TestDetails property as changed and breaks equality with
            // the original.
            Assert.True(read.IsChanged(SoundAudiometry.TestDetailsPropertyName));
            Assert.False(read.Equals(audiogram));
        }

        [Fact]
        public void SpeechWithMaskedPointsReadsBackAndTracksAPointEdit()
        {
            var speech = new Speech { Stenger = Stenger.Negative };
            var measure = new SpeechMeasure { Ear = Ear.Left, SpeechMeasurement = SpeechMeasurement.WordRecognitionScore, SpeechSubMeasurement = SpeechSubMeasurement.HearingLevel, MaskingSignal = Stimulus.SpeechNoise };
            speech.Add(measure, new SpeechPoint { IntensityLevel = new Decibel(50), IntensityMaskingLevel = new Decibel(30), Score = new Percent(88) });

            var read = Read<Speech>(Write(speech));

            // Measures and points compare by reference, so the read test is checked value by value.
            var readMeasure = read.SpeechMeasures.Single();
            var readPoint = readMeasure.SpeechPoints.Single();
            // ConductionType was never set on the measure, and Air is expected back.
            Assert.Equal(new object[] { Stenger.Negative, Ear.Left, SpeechMeasurement.WordRecognitionScore, SpeechSubMeasurement.HearingLevel, Stimulus.SpeechNoise, ConductionType.Air },
                new object[] { read.Stenger, readMeasure.Ear, readMeasure.SpeechMeasurement, readMeasure.SpeechSubMeasurement, readMeasure.MaskingSignal, readMeasure.ConductionType });
            Assert.Equal(new[] { new Decibel(50), new Decibel(30) }, new[] { readPoint.IntensityLevel, readPoint.IntensityMaskingLevel });
            Assert.Equal(new Percent(88), readPoint.Score);
            // The entity id is kept, so the read test is the same entity as the one written.
            Assert.Equal(speech.EntityId, read.EntityId);

            Assert.False(read.IsChanged());
            readPoint.IntensityMaskingLevel = new Decibel(40);
            // Editing a point marks its parent Speech as changed.
            Assert.True(read.IsChanged());
            read.ResetIsChanged();
            // Resetting the Speech also clears the point's own flag.
            Assert.False(readPoint.IsChanged());
        }

        [Fact]
        public void AudiometrySessionInfoReadsBackItsNormCurvesAndPtaFrequencies()
        {
            var info = new AudiometrySessionInfo
            {
                Comments = "Quiet room",
                PhoneSingleSyllabicNormCurve = new[] { new SpeechCurvePoint(new Percent(50), new Decibel(20)), new SpeechCurvePoint(new Percent(100), new Decibel(40)) },
                PtaFrequenciesAc = new[] { 500.0, 1000, 2000 }.Select(x => new Frequency { Value = x })
            };

            var read = Read<AudiometrySessionInfo>(Write(info));

            Assert.Equal("Quiet room", read.Comments);
            Assert.Equal(new[] { 500.0, 1000, 2000 }, read.PtaFrequenciesAc.Select(x => x.Value));
            // Each curve point's decibel argument comes back as its IntensityLevel.
            Assert.Equal(new[] { new Decibel(20), new Decibel(40) }, read.PhoneSingleSyllabicNormCurve.Select(x => x.IntensityLevel));
            Assert.False(read.IsChanged());
        }

        [Fact]
        public void VersionOnePureToneRecordReadsItsOldNames()
        {
            // A 1.0 record has no version, its average under "PTA" and its details as direct children.
            var stored = Write(MaskedAirAudiogram());
            stored.Attribute(SerializableUtil.VersionMoniker).Remove();
            stored.Attribute(SoundAudiometry.PureToneAveragePropertyName).Remove();
            // 35 stored under the old name must come back as a PureToneAverage of 35 dB.
            stored.SetAttributeValue("PTA", 35);
            var details = stored.Element(SoundAudiometry.TestDetailsPropertyName);
            details.Remove();
            // The details leave their wrapper element and become direct children of the record.
            stored.Add(details.Elements());

            var read = Read<SoundAudiometry>(stored);

            Assert.Equal(new Decibel(35), read.PureToneAverage);
            // Both details are still found, in their stored order.
            Assert.Equal(new[] { FrequencyUtil.F1000, FrequencyUtil.F2000 }, read.TestDetails.Select(x => x.Frequency));
        }

        [Fact]
        public void OldSpeechAudiometryRecordBecomesSpeech()
        {
            // Written before versioning: details as direct children, the levels under "mcl", "srt" and "ucl".
            var stored = XElement.Parse(
                "<SpeechAudiometry Presentation='Live'>" +
                "<SpeechAudiometryDetail Ear='Right' mcl='55' srt='20' ucl='95' SpeechDiscrimination='92' SpeechDiscriminationLevel='60' />" +
                "<SpeechAudiometryDetail Ear='Left' />" +
                "</SpeechAudiometry>");

            // Each level on the right-ear detail becomes its own measure; the empty left-ear
            // detail adds none.
            var speech = Read<Speech>(stored);

            var measures = speech.SpeechMeasures.ToList();
            // Measures come out in the order MCL, UCL, SRT, WRS, whatever the attribute order.
            Assert.Equal(new[] { SpeechMeasurement.MostComfortableListening, SpeechMeasurement.UncomfortableListening, SpeechMeasurement.SpeechReceptionThreshold, SpeechMeasurement.WordRecognitionScore },
                measures.Select(x => x.SpeechMeasurement));
            Assert.All(measures, x => Assert.Equal(Ear.Right, x.Ear));
            // With Presentation set to Live, every measure's Signal is expected to be Mic.
            Assert.All(measures, x => Assert.Equal(Stimulus.Mic, x.Signal));
            // Traced: mcl 55, ucl 95, srt 20, and the discrimination level 60 for the word
            // recognition point.
            Assert.Equal(new[] { new Decibel(55), new Decibel(95), new Decibel(20), new Decibel(60) }, measures.Select(x => x.SpeechPoints.Single().IntensityLevel));
            // SpeechDiscrimination 92 becomes the score of that word recognition point.
            Assert.Equal(new Percent(92), measures.Last().SpeechPoints.Single().Score);
            Assert.False(speech.IsChanged());
        }

        [Fact]
        public void SpeechAudiometryRecordOfVersionOnePointZeroBecomesSpeech()
        {
            var stored = XElement.Parse(
                "<SpeechAudiometry Presentation='Live'>" +
                "<SpeechAudiometryDetail Ear='Left' srt='30' />" +
                "</SpeechAudiometry>");
            // With version 1.0 on the record, srt 30 must still map to a speech reception
            // threshold measure.
            stored.SetAttributeValue(SerializableUtil.VersionMoniker, "1.0");

            var measure = Read<Speech>(stored).SpeechMeasures.Single();

            Assert.Equal(SpeechMeasurement.SpeechReceptionThreshold, measure.SpeechMeasurement);
            Assert.Equal(new Decibel(30), measure.SpeechPoints.Single().IntensityLevel);

            // A detail that also says 1.0 is read as one without a version.
            stored.Element("SpeechAudiometryDetail").SetAttributeValue(SerializableUtil.VersionMoniker, "1.0");
            Assert.Equal(new Decibel(30), Read<Speech>(stored).SpeechMeasures.Single().SpeechPoints.Single().IntensityLevel);
        }

        [Fact]
        public void BkbTestReadsBackItsMeasuredListAndGroups()
        {
            var bkb = new BkbTest
            {
                AgeGroup = AgeGroup.Adult,
                Measured = new[] { new BkbMeasured { EarSide = Ear.Left, TotalSNR = new SignalToNoiseRatio(4.5), IntensityHl = new Decibel(70), WordList = "List 1" } }
            };
            // Only group 1 gets a calculated value, so the read side shows whether group values
            // survive.
            bkb.Group1.CalculatedValues.LeftSnrLossAverage = new SignalToNoiseRatio(2.5);

            var read = Read<BkbTest>(Write(bkb));

            var measured = read.Measured.Single();
            Assert.Equal(new object[] { AgeGroup.Adult, Ear.Left, new SignalToNoiseRatio(4.5), new Decibel(70), "List 1" },
                new object[] { read.AgeGroup, measured.EarSide, measured.TotalSNR, measured.IntensityHl, measured.WordList });
            Assert.Equal(new SignalToNoiseRatio(2.5), read.Group1.CalculatedValues.LeftSnrLossAverage);
            // Group 2 was never filled, yet its RightEar is present after reading.
            Assert.NotNull(read.Group2.RightEar);
            Assert.Equal(new[] { "Group1", "Group2" }, new[] { read.Group1.GroupName, read.Group2.GroupName });
        }

        [Fact]
        public void QuickSinTestReadsBackItsGroupNames()
        {
            // Even an empty test keeps its group names through a round trip.
            var read = Read<QuickSinTest>(Write(new QuickSinTest()));

            Assert.Equal(new[] { "Group1", "Group2" }, new[] { read.Group1.GroupName, read.Group2.GroupName });
        }

        [Fact]
        public void QuickSinVersion11RecordBecomesGroupOneCalculatedValues()
        {
            var old = new QuickSinTest11
            {
                RightEarSignalToNoiseRatio = new SignalToNoiseRatio(3.5),
                LeftEarSignalToNoiseRatio = new SignalToNoiseRatio(7),
                BothEarsSignalToNoiseRatio = new SignalToNoiseRatio(2)
            };

            // A test written in the 1.1 form is read as the current QuickSinTest.
            var read = Read<QuickSinTest>(Write(old));

            var calculated = read.Group1.CalculatedValues;
            // The right, left and both-ears ratios become the BasicSNRLossAvg of group 1's
            // matching ears.
            Assert.Equal(new[] { new SignalToNoiseRatio(3.5), new SignalToNoiseRatio(7), new SignalToNoiseRatio(2) },
                new[] { calculated.RightEar.BasicSNRLossAvg, calculated.LeftEar.BasicSNRLossAvg, calculated.BothEars.BasicSNRLossAvg });
            // Group 2 gets no values from the old record but still carries its name.
            Assert.Equal("Group2", read.Group2.GroupName);
        }
    }
}
