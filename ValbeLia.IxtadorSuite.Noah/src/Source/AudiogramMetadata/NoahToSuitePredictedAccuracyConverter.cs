/*
 * Derives the screening predicted accuracy from the HIMSA predicted-accuracies array with the same
 * precedence as the QC prediction conversion. The first Qualind entry wins, otherwise the first
 * non-standardized entry is used. Each defined Fair, Good or Poor level maps to the
 * PredictedAccuracy value of the same name, and anything else yields Unknown.
 */
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata
{
    public class NoahToSuitePredictedAccuracyConverter
    {
        /// <summary>
        /// Only the one selected entry decides the result; the other entries in the array are
        /// ignored.
        /// </summary>
        public static PredictedAccuracy Convert(HIMSAAudiogramMetadataStandardPredictedAccuracies[] predictedAccuracies)
        {
            var returnValue = PredictedAccuracy.Unknown;
            
            // Null and empty arrays are logged at Info and give Unknown.
            if (predictedAccuracies == null || !predictedAccuracies.Any())
            {
                AudiogramMetadataLogger.Info("Null or empty HIMSAAudiogramMetadataStandardPredictedAccuracies");
                return returnValue;
            }
       
            // Qualind is checked before non-standardized entries, wherever they sit in the array.
            // Example: [NonStandardized Fair, Qualind Poor] gives Poor.
            if (predictedAccuracies.Any(x => x.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind))
            {
                returnValue = ConvertToPredictedAccuracy(predictedAccuracies.First(x => x.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind).Item as HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind);
                return returnValue;
            }

            if (predictedAccuracies.Any(x => x.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized))
            {
                var value = predictedAccuracies.First(x => x.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized).Item as HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized;

                if (value == null)
                {
                    AudiogramMetadataLogger.Warn($"Failed to cast object as {nameof(HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardized)}");                                      
                    return PredictedAccuracy.Unknown;
                }

                // Free-text non-standardized content has no defined level and gives Unknown
                // without a log entry.
                if (value.Item is string)
                {
                    return PredictedAccuracy.Unknown;
                }

                // An Item of any other type leaves returnValue at Unknown.
                if (value.Item is HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue)
                {
                    returnValue = ConvertToPredictedAccuracy((HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue) value.Item);
                }

                return returnValue;
            }
                
            // Entries of neither recognized kind also give Unknown, and this path writes no log
            // entry.
            return returnValue;
        }
        
        /// <summary>
        /// Maps the Qualind defined level one to one. An unexpected value is logged and gives
        /// Unknown.
        /// </summary>
        private static PredictedAccuracy ConvertToPredictedAccuracy(
            HIMSAAudiogramMetadataStandardPredictedAccuraciesQualind qualind)
        {
            var definedValue = qualind.DefinedValue;
            switch (definedValue)
            {
                case HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue.Fair:
                    return PredictedAccuracy.Fair;

                case HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue.Good:
                    return PredictedAccuracy.Good;

                case HIMSAAudiogramMetadataStandardPredictedAccuraciesQualindDefinedValue.Poor:
                    return PredictedAccuracy.Poor;

                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(nameof(HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue), qualind.DefinedValue.ToString(), "ConvertToPredictedAccuracy");
                    return PredictedAccuracy.Unknown;
            }
        }
        
        /// <summary>
        /// Applies the same one-to-one mapping to the non-standardized defined level, with the same
        /// logged Unknown fallback.
        /// </summary>
        private static PredictedAccuracy ConvertToPredictedAccuracy(
            HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue definedValue)
        {
            switch (definedValue)
            {
                case HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue.Fair:
                    return PredictedAccuracy.Fair;

                case HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue.Good:
                    return PredictedAccuracy.Good;

                case HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue.Poor:
                    return PredictedAccuracy.Poor;

                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(nameof(HIMSAAudiogramMetadataStandardPredictedAccuraciesNonStandardizedDefinedValue), definedValue.ToString(), "ConvertToPredictedAccuracy");
                    return PredictedAccuracy.Unknown;
            }
        }
    }
}
