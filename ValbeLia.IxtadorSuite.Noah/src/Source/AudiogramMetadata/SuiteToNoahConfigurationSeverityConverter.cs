/*
 * Turns a suite classification and severity for one ear into a Noah configuration/severity choice,
 * the reverse of NoahToSuiteSeverityConverter. Convert picks the shape by comparing the
 * classification, then a per-shape helper picks that shape's enum value by comparing the severity.
 * Nothing is logged or thrown here, because each comparison chain ends in an unconditional return.
 * A classification not matched earlier becomes trough-shaped, and a severity not matched becomes
 * the helper's last value. Normal is stored as the boolean true and ignores the severity.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {

    public class SuiteToNoahConfigurationSeverityConverter {
        /// <summary>
        /// Example: FlatHearingLoss with ModerateSevere matches none of Mild, Moderate or Profound,
        /// so the Item is the flat enum's Severe. Reading it back with NoahToSuiteSeverityConverter
        /// gives Severe, not ModerateSevere.
        /// </summary>
        public static AMCLASS_TypeConfigurationSeverityChoice Convert(
            AmtasHearingClassification earTestClassification, AmtasSeverity earTestSeverity) {
            if (earTestClassification.Equals(AmtasHearingClassification.FlatHearingLoss)) {
                return new AMCLASS_TypeConfigurationSeverityChoice {
                    Item = ConvertToFlatHearingLoss(earTestSeverity)
                };
            }

            // Normal writes a boxed true, the one Item type that
            // NoahToSuiteSeverityConverter.IsNormalHearing treats as normal; earTestSeverity is
            // not consulted.
            if (earTestClassification.Equals(AmtasHearingClassification.Normal)) {
                return new AMCLASS_TypeConfigurationSeverityChoice {
                    Item = true
                };
            }

            if (earTestClassification.Equals(AmtasHearingClassification.Other)) {
                return new AMCLASS_TypeConfigurationSeverityChoice {
                    Item = ConvertToOther(earTestSeverity)
                };
            }

            if (earTestClassification.Equals(AmtasHearingClassification.PeakedHearingLoss)) {
                return new AMCLASS_TypeConfigurationSeverityChoice {
                    Item = ConvertToPeakedHearingLoss(earTestSeverity)
                };
            }

            if (earTestClassification.Equals(AmtasHearingClassification.RisingHearingLoss)) {
                return new AMCLASS_TypeConfigurationSeverityChoice {
                    Item = ConvertToRisingHearingLoss(earTestSeverity)
                };
            }

            if (earTestClassification.Equals(AmtasHearingClassification.SlopingHearingLoss)) {
                return new AMCLASS_TypeConfigurationSeverityChoice {
                    Item = ConvertToSlopingHearingLoss(earTestSeverity)
                };
            }

            // There is no explicit trough-shaped test: TroughShapedHearingLoss and any
            // classification value not tested above both land here.
            return new AMCLASS_TypeConfigurationSeverityChoice {
                Item = ConvertToTroughShapedHearingLoss(earTestSeverity)
            };
        }

        /// <summary>
        /// Falls back to Severe, so Severe and any unmatched severity, including Undetermined or a
        /// paired grade such as MildNormal, give the same result.
        /// </summary>
        private static AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss ConvertToFlatHearingLoss(
            AmtasSeverity earTestSeverity) {
            // Checks run in order and stop at the first match. The tested severities are distinct,
            // so reordering them changes nothing, but the final return must stay last as the
            // fallback.
            if (earTestSeverity.Equals(AmtasSeverity.Mild)) {
                return AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss.Mild;
            }

            if (earTestSeverity.Equals(AmtasSeverity.Moderate)) {
                return AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss.Moderate;
            }

            if (earTestSeverity.Equals(AmtasSeverity.Profound)) {
                return AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss.Profound;
            }

            return AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss.Severe;
        }

        /// <summary>
        /// Only Mild and Moderate are tested; Severe and everything else, Profound included, become
        /// Severe.
        /// </summary>
        private static AMCLASS_TypeConfigurationSeverityChoiceOther ConvertToOther(
            AmtasSeverity earTestSeverity) {
            if (earTestSeverity.Equals(AmtasSeverity.Mild)) {
                return AMCLASS_TypeConfigurationSeverityChoiceOther.Mild;
            }

            if (earTestSeverity.Equals(AmtasSeverity.Moderate)) {
                return AMCLASS_TypeConfigurationSeverityChoiceOther.Moderate;
            }

            return AMCLASS_TypeConfigurationSeverityChoiceOther.Severe;
        }

        /// <summary>
        /// Same scheme as ConvertToOther: Mild and Moderate by name, everything else Severe.
        /// </summary>
        private static AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss ConvertToPeakedHearingLoss(
            AmtasSeverity earTestSeverity) {
            if (earTestSeverity.Equals(AmtasSeverity.Mild)) {
                return AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss.Mild;
            }

            if (earTestSeverity.Equals(AmtasSeverity.Moderate)) {
                return AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss.Moderate;
            }

            return AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss.Severe;
        }

        /// <summary>
        /// Seven rising pairs are matched by name, and the final SevereNormal return covers that
        /// pair and any unmatched severity. Example: plain Mild, which is not a rising pair, yields
        /// SevereNormal.
        /// </summary>
        private static AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss ConvertToRisingHearingLoss(
            AmtasSeverity earTestSeverity) {
            if (earTestSeverity.Equals(AmtasSeverity.MildNormal)) {
                return AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.MildNormal;
            }

            if (earTestSeverity.Equals(AmtasSeverity.ModerateMild)) {
                return AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.ModerateMild;
            }

            if (earTestSeverity.Equals(AmtasSeverity.ModerateNormal)) {
                return AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.ModerateNormal;
            }

            if (earTestSeverity.Equals(AmtasSeverity.Profound)) {
                return AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.Profound;
            }

            if (earTestSeverity.Equals(AmtasSeverity.ProfoundSevere)) {
                return AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.ProfoundSevere;
            }

            if (earTestSeverity.Equals(AmtasSeverity.SevereMild)) {
                return AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.SevereMild;
            }

            if (earTestSeverity.Equals(AmtasSeverity.SevereModerate)) {
                return AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.SevereModerate;
            }

            return AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.SevereNormal;
        }

        /// <summary>
        /// Six sloping pairs are matched by name and the fallback is Profound. A sloping
        /// classification with, say, Moderate severity is therefore written as Profound.
        /// </summary>
        private static AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss ConvertToSlopingHearingLoss(
            AmtasSeverity earTestSeverity) {
            if (earTestSeverity.Equals(AmtasSeverity.MildModerate)) {
                return AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.MildModerate;
            }

            if (earTestSeverity.Equals(AmtasSeverity.MildSevere)) {
                return AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.MildSevere;
            }

            if (earTestSeverity.Equals(AmtasSeverity.ModerateSevere)) {
                return AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.ModerateSevere;
            }

            if (earTestSeverity.Equals(AmtasSeverity.NormalMild)) {
                return AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.NormalMild;
            }

            if (earTestSeverity.Equals(AmtasSeverity.NormalModerate)) {
                return AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.NormalModerate;
            }

            if (earTestSeverity.Equals(AmtasSeverity.NormalSevere)) {
                return AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.NormalSevere;
            }

            return AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.Profound;
        }

        /// <summary>
        /// Matches Mild and Moderate by name and otherwise returns Severe. This helper also serves
        /// unrecognised classifications through Convert's fallback.
        /// </summary>
        private static AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss
            ConvertToTroughShapedHearingLoss(
                AmtasSeverity earTestSeverity) {
            if (earTestSeverity.Equals(AmtasSeverity.Mild)) {
                return AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss.Mild;
            }

            if (earTestSeverity.Equals(AmtasSeverity.Moderate)) {
                return AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss.Moderate;
            }

            return AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss.Severe;
        }
    }
}
