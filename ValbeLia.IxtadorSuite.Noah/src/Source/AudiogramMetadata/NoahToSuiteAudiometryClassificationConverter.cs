/*
 * Builds the single audiometry classification test produced from a HIMSA audiogram metadata
 * record, stamped with the given creation date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata
{
    public class NoahToSuiteAudiometryClassificationConverter
    {
        public static List<Test> Convert(HIMSAAudiogramMetadataStandard publicSession, DateTime testCreatedDate)
        {
            var tests = new List<Test>();

            // publicSession must be non-null. A null classification array, or one with no AMCLASS
            // entry, gives an empty classification list.
            var audiometryClassification = new AudiometryClassification()
                {
                    AmclassAudiogramClassifications = NoahToSuiteAmclassAudiogramClassificationsConverter.Convert(publicSession.AudiogramClassifications),
                    CreationDate = testCreatedDate
                };

            // The predicted accuracies go to one of two places: a QC prediction when any AMCLASS
            // classification exists, otherwise a screening result's predicted accuracy.
            if (audiometryClassification.AmclassAudiogramClassifications.Any())
            {
                audiometryClassification.AmtasQcPrediction = NoahToSuiteAmtasQcPredictionConverter.Convert(publicSession.PredictedAccuracies);
            }
            else
            {
                audiometryClassification.AmtasScreening = new AmtasScreening()
                    {
                        PredictedAccuracy = NoahToSuitePredictedAccuracyConverter.Convert(publicSession.PredictedAccuracies)
                    };
            }

            tests.Add(audiometryClassification);

            return tests;
        }
    }
}
