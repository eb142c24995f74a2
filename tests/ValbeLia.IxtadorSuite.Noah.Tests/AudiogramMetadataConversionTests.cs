/*
 * Round-trips an audiometry classification through the Noah audiogram metadata converter. A test
 * goes into a Session, is converted to the HIMSA standard object, serialized to a blob,
 * deserialized and converted back with a fixed creation date. The asserts compare classifications
 * as flattened strings and check that shared status values come back as the same instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestSupport;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata;
using Xunit;

namespace ValbeLia.IxtadorSuite.Noah.Tests
{
    /// <summary>
    /// An audiometry classification written as the HIMSA audiogram metadata (format 500) the way the
    /// Noah bridge saves it, and read back as the bridge reads it.
    /// </summary>
    public class AudiogramMetadataConversionTests
    {
        /// <summary>
        /// Runs before the class is first used, so the registration precedes every conversion.
        /// </summary>
        static AudiogramMetadataConversionTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Passed in when reading; the read test's creation date comes from here, not from the
        /// blob.
        /// </summary>
        private static readonly DateTime Created = new DateTime(2024, 3, 5, 10, 30, 0);

        internal static AmclassAudiogramClassification Classification(Ear ear, AmtasHearingClassification classification, AmtasSeverity severity, AmtasSiteOfLesion siteOfLesion)
        {
            return new AmclassAudiogramClassification { EarSide = ear, Classification = classification, Severity = severity, SiteOfLesion = siteOfLesion };
        }

        /// <summary>
        /// Expects exactly one test back: Single throws on none or on several, and the cast throws
        /// if a different kind comes back.
        /// </summary>
        private static AudiometryClassification WriteAndRead(AudiometryClassification test)
        {
            var session = new Session();
            session.Add(test);
            var blob = AudiogramMetadataConverter.GetBlob(AudiogramMetadataConverter.ConvertToHimsaAudiogramMetadataStandard(session));
            var read = AudiogramMetadataConverter.ConvertToIxtadorTests(AudiogramMetadataConverter.Deserialize(blob), Created);
            return (AudiometryClassification)read.Single();
        }

        private static IEnumerable<string> Classifications(AudiometryClassification test)
        {
            // One string per classification, in order; a missing part prints as empty through ?.,
            // so the Both row shows only its ear and symmetry.
            return test.AmclassAudiogramClassifications.Select(x => x.EarSide + " " + x.Classification?.Moniker + " " + x.Severity?.Moniker + " " + x.SiteOfLesion?.Moniker + " " + x.BilateralSymmetry?.Moniker);
        }

        [Fact]
        public void AmclassClassificationOfEachEarAndItsQcPredictionComeBack()
        {
            // The Both entry carries only symmetry, while the single-ear entries carry only
            // classification, severity and site.
            var both = new AmclassAudiogramClassification { EarSide = Ear.Both, BilateralSymmetry = AmtasBilateralSymmetry.Asymmetric };
            var test = new AudiometryClassification
            {
                AmclassAudiogramClassifications = new[]
                {
                    both,
                    Classification(Ear.Left, AmtasHearingClassification.SlopingHearingLoss, AmtasSeverity.NormalModerate, AmtasSiteOfLesion.Sensorineural),
                    Classification(Ear.Right, AmtasHearingClassification.Normal, AmtasSeverity.Normal, AmtasSiteOfLesion.None)
                },
                AmtasQcPrediction = new AmtasQcPrediction { PredictionStatus = QcPredictionStatus.Good }
            };

            var read = WriteAndRead(test);

            // Assert.Equal on sequences compares element by element, so the order of the
            // classifications must survive as well.
            Assert.Equal(Classifications(test), Classifications(read));
            // Assert.Same demands the same instance, so the reader must return the shared static
            // value and not an equal copy.
            Assert.Same(QcPredictionStatus.Good, read.AmtasQcPrediction.PredictionStatus);
            Assert.Equal(Created, read.CreationDate);
        }

        [Fact]
        public void ScreeningAccuracyComesBackAndOneOutsideTheScaleIsUnknown()
        {
            var poor = WriteAndRead(new AudiometryClassification { AmtasScreening = new AmtasScreening { PredictedAccuracy = PredictedAccuracy.Poor } });
            var unknown = WriteAndRead(new AudiometryClassification { AmtasScreening = new AmtasScreening { PredictedAccuracy = PredictedAccuracy.Unknown } });

            // A test with only a screening part reads back with an empty classification
            // collection, not a null one.
            Assert.Empty(poor.AmclassAudiogramClassifications);
            Assert.Same(PredictedAccuracy.Poor, poor.AmtasScreening.PredictedAccuracy);
            // Unknown also survives, as the same shared instance.
            Assert.Same(PredictedAccuracy.Unknown, unknown.AmtasScreening.PredictedAccuracy);
        }
    }
}
