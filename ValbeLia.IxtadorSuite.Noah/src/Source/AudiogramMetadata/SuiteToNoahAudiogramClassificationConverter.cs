/*
 * Produces the Noah AMCLASS classification for one suite test, filling in symmetry and both ears
 * from the test's per-ear entries.
 */
using System;
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {
    public class SuiteToNoahAudiogramClassificationConverter {
        public static object Convert(IAudiometryClassification test) {
            var noahAudiogramClassification = new HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASS();
            // With no entries, an empty AMCLASS object is returned and both ear conversions are
            // skipped, since they would otherwise throw from First.
            if (!test.AmclassAudiogramClassifications.Any()) {
                return noahAudiogramClassification;
            }

            if (SuiteToNoahSymmetryConverter.IsSymmetrySpecified(test)) {
                // SymmetrySpecified is set true only together with Symmetry, so the flag stays
                // false whenever no symmetry is written.
                noahAudiogramClassification.SymmetrySpecified = true;
                noahAudiogramClassification.Symmetry =
                    SuiteToNoahSymmetryConverter.Convert(test.AmclassAudiogramClassifications);
            }

            // Left is converted before right. Once the list is non-empty, each side needs an entry
            // for its own ear.
            noahAudiogramClassification.LeftEar =
                SuiteToNoahAmclassTypeConverter.Convert(test, ValbeLia.IxtadorCore.Domain.Model.Ear.Left);

            noahAudiogramClassification.RightEar =
                SuiteToNoahAmclassTypeConverter.Convert(test, ValbeLia.IxtadorCore.Domain.Model.Ear.Right);
            return noahAudiogramClassification;
        }
    }
}
