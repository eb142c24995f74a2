using System.Linq;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {
    /// <summary>
    /// Writes a test's predicted accuracy; the reverse of the QC prediction and predicted accuracy
    /// converters. A test with AMCLASS results carries a QC prediction, any other its screening's
    /// accuracy. Good, fair and poor are QUALIND values; any other status is written as free text.
    /// </summary>
    public class SuiteToNoahPredictedAccuracyConverter {
        public static object Convert(IAudiometryClassification test) {
            var accuracy = test.AmclassAudiogramClassifications.Any()
                ? (object) test.AmtasQcPrediction?.PredictionStatus
                : test.AmtasScreening?.PredictedAccuracy;

            if (Equals(accuracy, QcPredictionStatus.Good) || Equals(accuracy, PredictedAccuracy.Good)) {
                return Qualind(HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue.Good);
            }

            if (Equals(accuracy, QcPredictionStatus.Fair) || Equals(accuracy, PredictedAccuracy.Fair)) {
                return Qualind(HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue.Fair);
            }

            if (Equals(accuracy, QcPredictionStatus.Poor) || Equals(accuracy, PredictedAccuracy.Poor)) {
                return Qualind(HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue.Poor);
            }

            return new HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized {
                Item = (accuracy ?? QcPredictionStatus.Unknown).ToString()
            };
        }

        private static HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind Qualind(
            HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue definedValue) {
            return new HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind { DefinedValue = definedValue };
        }
    }
}
