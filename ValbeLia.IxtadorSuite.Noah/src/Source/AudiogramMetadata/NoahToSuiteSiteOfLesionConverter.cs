/*
 * Maps a Noah site-of-lesion value by name to the suite's AmtasSiteOfLesion, with a normal-hearing
 * flag that overrides it.
 */
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {
    public class NoahToSuiteSiteOfLesionConverter {
        public static AmtasSiteOfLesion Convert(AMCLASS_TypeSiteOfLesion typeSiteOfLesion, bool isNormalHearing) {
            // When the flag is set, the lesion value is never read, so None comes back even for
            // Conductive. Otherwise an unhandled value is logged and becomes Undefined rather than
            // throwing.
            if (isNormalHearing) {
                return AmtasSiteOfLesion.None;
            }

            switch (typeSiteOfLesion) {
                case AMCLASS_TypeSiteOfLesion.Conductive: return AmtasSiteOfLesion.Conductive;
                case AMCLASS_TypeSiteOfLesion.Mixed: return AmtasSiteOfLesion.Mixed;
                case AMCLASS_TypeSiteOfLesion.Sensorineural: return AmtasSiteOfLesion.Sensorineural;
                case AMCLASS_TypeSiteOfLesion.SensorineuralOrMixed:
                    return AmtasSiteOfLesion.SensorineuralOrMixed;
                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(
                        nameof(AMCLASS_TypeSiteOfLesion), typeSiteOfLesion.ToString(), nameof(Convert));
                    return AmtasSiteOfLesion.Undefined;
            }
        }
    }
}
