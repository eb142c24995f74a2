using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {
    /// <summary>
    /// Writes the suite's site of lesion for one ear; the reverse of NoahToSuiteSiteOfLesionConverter.
    /// None (normal hearing) and Undefined have no value in the standard.
    /// </summary>
    public class SuiteToNoahSiteOfLesionConverter {
        public static bool CanConvertSiteOfLesion(AmtasSiteOfLesion siteOfLesion) {
            return Equals(siteOfLesion, AmtasSiteOfLesion.Conductive) || Equals(siteOfLesion, AmtasSiteOfLesion.Mixed) ||
                   Equals(siteOfLesion, AmtasSiteOfLesion.Sensorineural) ||
                   Equals(siteOfLesion, AmtasSiteOfLesion.SensorineuralOrMixed);
        }

        public static AMCLASS_TypeSiteOfLesion Convert(AmtasSiteOfLesion siteOfLesion) {
            if (Equals(siteOfLesion, AmtasSiteOfLesion.Conductive)) {
                return AMCLASS_TypeSiteOfLesion.Conductive;
            }

            if (Equals(siteOfLesion, AmtasSiteOfLesion.Mixed)) {
                return AMCLASS_TypeSiteOfLesion.Mixed;
            }

            if (Equals(siteOfLesion, AmtasSiteOfLesion.Sensorineural)) {
                return AMCLASS_TypeSiteOfLesion.Sensorineural;
            }

            return AMCLASS_TypeSiteOfLesion.SensorineuralOrMixed;
        }
    }
}
