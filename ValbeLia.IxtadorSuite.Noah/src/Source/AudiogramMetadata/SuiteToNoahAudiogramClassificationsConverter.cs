/*
 * Wraps every AudiometryClassification test that FindTests returns as one Noah
 * AudiogramClassifications element, whose Item is the converted AMCLASS object; a session with
 * none yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {
    public class SuiteToNoahAudiogramClassificationsConverter {
        public static List<HIMSAAudiogramMetadataStandardAudiogramClassifications> Convert(ISession<Test> suiteSession) {
            return suiteSession.FindTests<ValbeLia.GaldaLin.Domain.ModelEntities.AudiometryClassification>(null)
                .Select(
                    test => new HIMSAAudiogramMetadataStandardAudiogramClassifications {
                        Item = SuiteToNoahAudiogramClassificationConverter.Convert(test)
                    })
                .ToList();
        }
    }
}
