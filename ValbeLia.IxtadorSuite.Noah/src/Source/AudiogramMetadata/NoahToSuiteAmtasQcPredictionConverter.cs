/*
 * Derives an AMTAS QC prediction status from the HIMSA predicted-accuracies array. Convert wraps
 * ConvertToPredictionStatus, which picks one entry by a fixed precedence: a Qualind entry first,
 * then a non-standardized one. It hands that entry's defined value to one of two enum-mapping
 * overloads. Every path that cannot be mapped ends in Unknown, and null or empty input, unmapped
 * enum values and unrecognized entry kinds are logged.
 */
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata
{
    public class NoahToSuiteAmtasQcPredictionConverter
    {
        public static AmtasQcPrediction Convert(HIMSAAudiogramMetadataStandardPredictedAccuracies[] predictedAccuracies)
        {
            return new AmtasQcPrediction()
                {
                    PredictionStatus = ConvertToPredictionStatus(predictedAccuracies)
                };
        }

        private static QcPredictionStatus ConvertToPredictionStatus(HIMSAAudiogramMetadataStandardPredictedAccuracies[] predictedAccuracies)
        {
            // Starting at Unknown means any branch that maps nothing returns Unknown unchanged.
            var returnValue = QcPredictionStatus.Unknown;
            // Null and empty arrays are both treated as missing data: they are logged at Info and
            // give Unknown.
            if (predictedAccuracies == null || !predictedAccuracies.Any())
            {
                AudiogramMetadataLogger.Info("Null or empty HIMSAAudiogramMetadataStandardPredictedAccuracies");
                return returnValue;
            }
            
            // A Qualind entry takes precedence over any non-standardized entry wherever it sits in
            // the array, and only the first Qualind entry is used. Example: [NonStandardized Poor,
            // Qualind Good] gives Good.
            if (predictedAccuracies.Any(x => x.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind))
            {
                returnValue = ConvertToPredictionStatus(predictedAccuracies.First(x => x.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind).Item as HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind);
                return returnValue;
            }
            
            if (predictedAccuracies.Any(x => x.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized))
            {
                var
                    value = predictedAccuracies.First(x =>
                        x.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized).Item as
                        HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized;
                
                if (value == null)
                {
                    AudiogramMetadataLogger.Warn($"Failed to cast object as {nameof(HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized)}");                                      
                    return QcPredictionStatus.Unknown;
                }

                // A free-text non-standardized value carries no defined level, so it maps to
                // Unknown without logging.
                if (value.Item is string)
                {
                    return QcPredictionStatus.Unknown;
                }

                // If the Item is neither text nor a defined value, returnValue is still Unknown
                // when it is returned below.
                if (value.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue)
                {
                    returnValue = ConvertToPredictionStatus((HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue) value.Item);
                }

                return returnValue;
            }
            
            // Reached when the array has entries but none is Qualind or non-standardized. Only the
            // first entry is written to the log.
            AudiogramMetadataLogger.LogUnexpectedValue(nameof(HIMSAAudiogramMetadataStandardPredictedAccuracies), predictedAccuracies.First().ToString(), "ConvertToPredictionStatus");
            
            return returnValue;
        }
        
        /// <summary>
        /// Maps the three non-standardized levels one to one. Any other enum value is logged as
        /// unexpected and yields Unknown.
        /// </summary>
        private static QcPredictionStatus ConvertToPredictionStatus(
            HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue definedValue)
        {
            switch (definedValue)
            {
                case HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue.Fair:
                    return QcPredictionStatus.Fair;

                case HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue.Good:
                    return QcPredictionStatus.Good;

                case HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue.Poor:
                    return QcPredictionStatus.Poor;

                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(nameof(HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue), definedValue.ToString(), "ConvertToPredictionStatus");
                    return QcPredictionStatus.Unknown;
            }
        }

        /// <summary>
        /// Applies the same mapping to the Qualind defined value, with the same logged Unknown
        /// fallback.
        /// </summary>
        private static QcPredictionStatus ConvertToPredictionStatus(
            HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind qualind)
        {
            var definedValue = qualind.DefinedValue;
            switch (definedValue)
            {
                case HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue.Fair:
                    return QcPredictionStatus.Fair;

                case HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue.Good:
                    return QcPredictionStatus.Good;

                case HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue.Poor:
                    return QcPredictionStatus.Poor;

                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(nameof(HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind), qualind.DefinedValue.ToString(), "ConvertToPredictionStatus");
                    return QcPredictionStatus.Unknown;
            }
        }
    }
}
