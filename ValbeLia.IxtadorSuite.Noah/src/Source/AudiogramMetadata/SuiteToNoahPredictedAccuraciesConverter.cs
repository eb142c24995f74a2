/*
 * Each AudiometryClassification test that FindTests returns becomes one Noah PredictedAccuracies
 * element, whose Item comes from SuiteToNoahPredictedAccuracyConverter; no such tests gives an
 * empty list.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {
    public class SuiteToNoahPredictedAccuraciesConverter {
        public static List<HIMSAAudiogramMetadataStandardPredictedAccuracies> Convert(ISession<Test> suiteSession) {
            return suiteSession.FindTests<ValbeLia.GaldaLin.Domain.ModelEntities.AudiometryClassification>(null)
                .Select(
                    test => new HIMSAAudiogramMetadataStandardPredictedAccuracies {
                        Item = SuiteToNoahPredictedAccuracyConverter.Convert(test)
                    })
                .ToList();
        }
    }
}
