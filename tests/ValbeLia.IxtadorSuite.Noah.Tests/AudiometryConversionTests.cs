/*
 * Round-trips suite audiometry through the Noah audiometry converter. A Session is turned into the
 * HIMSA audiometric standard object, serialized to a blob, deserialized and read back into tests
 * with a fixed creation date. Tone and speech results are compared as sorted strings of their
 * points, so only their content matters and not the order in which tests or points come back. One
 * test edits the standard object between creation and serialization, and another reads under a
 * culture that uses a decimal comma.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TestSupport;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuite.Noah.Audiometric;
using Xunit;

namespace ValbeLia.IxtadorSuite.Noah.Tests
{
    /// <summary>
    /// Suite audiometry written as the HIMSA audiogram (format 502) the way the Noah bridge saves it,
    /// and read back the way the bridge reads another module's audiogram.
    /// </summary>
    public class AudiometryConversionTests
    {
        /// <summary>
        /// Runs before the class is first used, so the registration precedes every conversion.
        /// </summary>
        static AudiometryConversionTests() => MonoWpfTypes.Register();

        private static readonly DateTime Created = new DateTime(2024, 3, 5, 10, 30, 0);

        /// <summary>
        /// Fixes every audiogram attribute except ear and medium, so audiograms differ only in
        /// those and in their points.
        /// </summary>
        internal static SoundAudiometry Audiogram(Ear ear, ConductionType medium, params SoundAudiometryDetail[] details)
        {
            var audiogram = SoundAudiometryUtil.CreateSoundAudiometry(MeasurementType.HearingLevel, medium, Assist.Unaided,
                ear, TestType.PureToneLowFrequency, BoneVibrator.Mastoid, new Decibel(25), new ShortText("Bench"), Stimulus.Tone);
            audiogram.Add(details);
            return audiogram;
        }

        /// <summary>
        /// Builds a successful point; a null masking argument leaves the masking threshold null
        /// instead of a zero level.
        /// </summary>
        internal static SoundAudiometryDetail Point(Ear ear, ConductionType medium, Hertz frequency, double level, double? masking = null)
        {
            return new SoundAudiometryDetail(CompletionStatus.Successful, ear, frequency, new Decibel(level),
                masking == null ? null : new Decibel(masking.Value), medium, TestType.PureToneLowFrequency);
        }

        /// <summary>
        /// Converts the whole session and returns every test read back, each stamped with Created.
        /// </summary>
        private static List<Test> WriteAndRead(Session session)
        {
            var blob = AudiometryDataConverter.GetBlob(AudiometryDataConverter.CreateHimsaAudiometricStandard(session));
            return AudiometryDataConverter.GetTests(AudiometryDataConverter.Deserialize(blob), Created);
        }

        private static IEnumerable<string> Points(IEnumerable<Test> tests)
        {
            // One string per point, carrying its audiogram's ear, medium and purpose, with the
            // frequency printed as a plain double; sorting makes the comparison independent of
            // order.
            return tests.OfType<SoundAudiometry>()
                .SelectMany(t => t.TestDetails.Select(d => $"{t.Ear} {t.TransmissionMedium} {t.Purpose} {(double)d.Frequency} {d.TestEarThreshold} {d.MaskingEarThreshold} {d.CompletionStatus}"))
                .OrderBy(x => x);
        }

        [Fact]
        public void PureToneAudiogramsComeBackWithTheirPoints()
        {
            var session = new Session();
            // A right-ear air audiogram whose second point is masked at 60 dB.
            session.Add(Audiogram(Ear.Right, ConductionType.Air,
                Point(Ear.Right, ConductionType.Air, FrequencyUtil.F1000, 20),
                Point(Ear.Right, ConductionType.Air, FrequencyUtil.F2000, 45, 60)));
            // The left-ear bone audiogram includes a no-response point at 4000 Hz, so the
            // completion status is carried through as well.
            session.Add(Audiogram(Ear.Left, ConductionType.Bone,
                Point(Ear.Left, ConductionType.Bone, FrequencyUtil.F500, 15),
                new SoundAudiometryDetail(CompletionStatus.NoResponse, Ear.Left, FrequencyUtil.F4000, new Decibel(70), null, ConductionType.Bone, TestType.PureToneLowFrequency)));

            var read = WriteAndRead(session);

            // Both sides are sorted, so this checks the same set of points with no extra or
            // missing points.
            Assert.Equal(Points(session.Tests), Points(read));
            Assert.All(read, t => Assert.Equal(Created, t.CreationDate));
        }

        [Fact]
        public void ToneAverageFrequenciesListedForOneEarLeaveTheOtherEarsAudiogram()
        {
            var session = new Session();
            session.Add(Audiogram(Ear.Right, ConductionType.Air, Point(Ear.Right, ConductionType.Air, FrequencyUtil.F1000, 20)));
            // The standard object is kept so that a field can be set before it is serialized.
            var standard = AudiometryDataConverter.CreateHimsaAudiometricStandard(session);
            // Another module lists its tone-average frequencies for the left ear only.
            standard.FrequenciesUsedForToneAverage = new FrequenciesUsedForToneAverage_Type
            {
                LeftEar1 = new[] { FrequenciesUsedForToneAverage_TypeLeftEar1.Item500, FrequenciesUsedForToneAverage_TypeLeftEar1.Item1000, FrequenciesUsedForToneAverage_TypeLeftEar1.Item2000 }
            };

            var read = AudiometryDataConverter.GetTests(AudiometryDataConverter.Deserialize(AudiometryDataConverter.GetBlob(standard)), Created);

            // The left-ear tone-average list adds no left audiogram and leaves the right
            // audiogram's points unchanged.
            Assert.Equal(Points(session.Tests), Points(read));
        }
    
        [Fact]
        public void SpeechMeasuresComeBackWithTheirPoints()
        {
            var speech = new Speech();
            // Each measure is added together with its points.
            speech.Add(new SpeechMeasure { Ear = Ear.Right, SpeechMeasurement = SpeechMeasurement.SpeechReceptionThreshold, Signal = Stimulus.Mic },
                new SpeechPoint { IntensityLevel = new Decibel(30), Score = new Percent(50), TotalWordsRepeatedCorrectly = 5 });
            speech.Add(new SpeechMeasure
                {
                    Ear = Ear.Left, SpeechMeasurement = SpeechMeasurement.WordRecognitionScore, Signal = Stimulus.Mic, MaskingSignal = Stimulus.SpeechNoise,
                    SpeechMaterialType = SpeechMaterial.Words, SyllabicMaterialType = Syllabic.Single
                },
                new SpeechPoint { IntensityLevel = new Decibel(60), IntensityMaskingLevel = new Decibel(40), Score = new Percent(88), TotalWordsRepeatedCorrectly = 22 });
            var session = new Session();
            session.Add(speech);

            // All speech results come back as one Speech test; Single throws if there are none or
            // several.
            var read = WriteAndRead(session).OfType<Speech>().Single();

            // Measures leaves out signal and masking signal, so this compares ear, measurement,
            // material, levels, score and word count.
            Assert.Equal(Measures(speech), Measures(read));
        }

        [Fact]
        public void EachComfortableLevelKeepsItsOwnMasking()
        {
            var comfortable = new SpeechMeasure { Ear = Ear.Left, SpeechMeasurement = SpeechMeasurement.MostComfortableListening, Signal = Stimulus.Mic, MaskingSignal = Stimulus.SpeechNoise };
            // Two points of one measure; only the first is masked.
            comfortable.Add(new[] { new SpeechPoint { IntensityLevel = new Decibel(55), IntensityMaskingLevel = new Decibel(35) }, new SpeechPoint { IntensityLevel = new Decibel(65), IntensityMaskingLevel = null } });
            var speech = new Speech();
            speech.Add(comfortable);
            var session = new Session();
            session.Add(speech);

            var read = WriteAndRead(session).OfType<Speech>().Single();

            // The null masking level prints as nothing, which gives the double space. After
            // reading, the first point's measure has SpeechNoise and the second's has
            // NoSignalApplied, so the two points come back in separate measures.
            Assert.Equal(new[] { $"55 35 {Stimulus.SpeechNoise}", $"65  {Stimulus.NoSignalApplied}" },
                read.SpeechMeasures.SelectMany(m => m.SpeechPoints.Select(p => $"{p.IntensityLevel} {p.IntensityMaskingLevel} {m.MaskingSignal}")).OrderBy(x => x));
        }

        [Fact]
        public void AnActThresholdReadsTheSameUnderACommaDecimalCulture()
        {
            // The ACT threshold reaches the standard's supplementary data through ExtractACT.
            var standard = new HIMSAAudiometricStandard { SupplementaryData = ShelbyToNoahConverter.ExtractACT(new EvnoVik.ACTData { ACTThreshold = 12.5 }, "Bench", "1.0", "7") };
            // Serialized under the current culture, before the switch below.
            var blob = AudiometryDataConverter.GetBlob(standard);
            var culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so reading 12.5 correctly shows that
            // the reader does not depend on the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(12.5, AudiometryDataConverter.GetTests(AudiometryDataConverter.Deserialize(blob), Created).OfType<AcousticContrastThresholdTest>().Single().ACTThreshold);
            }
            finally
            {
                // Restores the previous culture even when the assert fails, so later code on the
                // thread keeps its culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        private static IEnumerable<string> Measures(Speech speech)
        {
            // One sorted string per speech point, so the comparison ignores the order of measures
            // and points.
            return speech.SpeechMeasures.SelectMany(m => m.SpeechPoints.Select(p =>
                    $"{m.Ear} {m.SpeechMeasurement} {m.SpeechMaterialType} {p.IntensityLevel} {p.IntensityMaskingLevel} {p.Score} {p.TotalWordsRepeatedCorrectly}"))
                .OrderBy(x => x);
        }
    }
}
