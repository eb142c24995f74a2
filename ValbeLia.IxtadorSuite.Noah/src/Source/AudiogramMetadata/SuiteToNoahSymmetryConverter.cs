using System.Collections.Generic;
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {
    /// <summary>
    /// Writes the bilateral symmetry, which the suite keeps as the classification of both ears; the
    /// reverse of NoahToSuiteBilateralSymmetryConverter.
    /// </summary>
    public class SuiteToNoahSymmetryConverter {
        /// <summary>
        /// Only a symmetric or asymmetric result for both ears is written; an unknown one is left out.
        /// </summary>
        public static bool IsSymmetrySpecified(IAudiometryClassification test) {
            var symmetry = FindBothEars(test.AmclassAudiogramClassifications)?.BilateralSymmetry;
            return Equals(symmetry, AmtasBilateralSymmetry.Symmetric) || Equals(symmetry, AmtasBilateralSymmetry.Asymmetric);
        }

        public static HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry Convert(
            IEnumerable<AmclassAudiogramClassification> classifications) {
            return Equals(FindBothEars(classifications)?.BilateralSymmetry, AmtasBilateralSymmetry.Asymmetric)
                ? HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry.ASymmetricalHearingLoss
                : HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry.SymmetricalHearingLoss;
        }

        private static AmclassAudiogramClassification FindBothEars(IEnumerable<AmclassAudiogramClassification> classifications) {
            return classifications?.FirstOrDefault(x => Equals(x.EarSide, Ear.Both));
        }
    }
}
