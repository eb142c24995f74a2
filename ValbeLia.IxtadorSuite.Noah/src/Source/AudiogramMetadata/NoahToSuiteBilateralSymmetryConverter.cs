/*
 * Maps the HIMSA AMCLASS symmetry enum to the AMTAS bilateral symmetry enum: symmetrical becomes
 * Symmetric and asymmetrical becomes Asymmetric.
 */
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata
{
    public class NoahToSuiteBilateralSymmetryConverter
    {
        public static AmtasBilateralSymmetry Convert(HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry symmetry)
        {
            switch (symmetry)
            {
                case HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry.SymmetricalHearingLoss:
                    return AmtasBilateralSymmetry.Symmetric;

                case HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry.ASymmetricalHearingLoss:
                    return AmtasBilateralSymmetry.Asymmetric;

                // Any other value is logged as unexpected and becomes Unknown instead of throwing,
                // so one odd field does not stop the conversion.
                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(nameof(HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry), symmetry.ToString(), "Convert");
                    return AmtasBilateralSymmetry.Unknown;
            }
        }
    }
}
