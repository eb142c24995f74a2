/*
 * Turns the AMCLASS entries of a HIMSA audiogram classification array into a flat list of per-ear
 * classifications. Convert walks the array and skips entries of any other kind. For each AMCLASS
 * entry it adds an optional both-ears symmetry record, then left and right records. The two
 * private overloads build each record and leave the enum mapping to the symmetry, site-of-lesion,
 * severity and classification converters.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata
{
    public class NoahToSuiteAmclassAudiogramClassificationsConverter
    {
        public static IEnumerable<AmclassAudiogramClassification> Convert(HIMSAAudiogramMetadataStandardAudiogramClassifications[] publicSessionAudiogramClassifications)
        {
            var amclassAudiogramClassifications = new List<AmclassAudiogramClassification>();
            
            // A null array is logged and gives an empty list. An empty array passes this check and
            // returns empty at the next one.
            if (publicSessionAudiogramClassifications == null)
            {
                AudiogramMetadataLogger.Info($"Null or empty {nameof(HIMSAAudiogramMetadataStandardAudiogramClassifications)}");
                return amclassAudiogramClassifications;
            }

            if (!publicSessionAudiogramClassifications.Any(test => test.Item is HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASS))
            {
                return amclassAudiogramClassifications;
            }

            // Entries whose Item is not AMCLASS become null through the cast and are skipped
            // below. Example: one AMCLASS entry with Symmetry specified and both ears present
            // yields three records, in the order Both, Left, Right.
            foreach (var test in publicSessionAudiogramClassifications.Select(test => test.Item as HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASS))
            {
                if (test == null)
                {
                    continue;
                }

                // Symmetry is a value type, so its presence in the XML is read from
                // SymmetrySpecified rather than from a null check.
                if (test.SymmetrySpecified)
                {
                    amclassAudiogramClassifications.Add(ConvertToAmclassAudiogramClassification(test.Symmetry, Ear.Both));
                }
                
                if (test.LeftEar != null)
                {
                    amclassAudiogramClassifications.Add(ConvertToAmclassAudiogramClassification(test.LeftEar, Ear.Left));
                }

                if (test.RightEar != null)
                {
                    amclassAudiogramClassifications.Add(ConvertToAmclassAudiogramClassification(test.RightEar, Ear.Right));
                }
            }

            return amclassAudiogramClassifications;
        }

        private static AmclassAudiogramClassification ConvertToAmclassAudiogramClassification(
            HIMSAAudiogramMetadataStandardAudiogramClassificationsAMCLASSSymmetry symmetry, Ear earSide)
        {
            return new AmclassAudiogramClassification()
                {
                    EarSide = earSide,
                    BilateralSymmetry = NoahToSuiteBilateralSymmetryConverter.Convert(symmetry)
                };
        }

        private static AmclassAudiogramClassification ConvertToAmclassAudiogramClassification(AMCLASS_Type amclassType, Ear earSide)
        {
            // The normal-hearing flag comes from the same severity choice and is passed on so the
            // site-of-lesion mapping can take it into account.
            var normalHearing = NoahToSuiteSeverityConverter.IsNormalHearing(amclassType.ConfigurationSeverityChoice);
            return new AmclassAudiogramClassification()
                {
                    EarSide = earSide,
                    SiteOfLesion = NoahToSuiteSiteOfLesionConverter.Convert(amclassType.SiteOfLesion, normalHearing),
                    Severity = NoahToSuiteSeverityConverter.Convert(amclassType.ConfigurationSeverityChoice),
                    Classification = NoahToSuiteClassificationConverter.Convert(amclassType.ConfigurationSeverityChoice)
                };
        }
    }
}
