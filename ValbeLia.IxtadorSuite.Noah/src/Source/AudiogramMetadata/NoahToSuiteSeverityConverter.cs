/*
 * Translates a Noah audiogram configuration/severity choice into the suite's AmtasSeverity.
 * Convert tests the runtime type of the choice's Item against six per-shape severity enum types
 * and bool, then hands an enum value to the matching private mapper. Each mapper switches on its
 * shape's enum and returns the AmtasSeverity member of the same name. A value a mapper does not
 * handle is reported through AudiogramMetadataLogger.LogUnexpectedValue and becomes
 * AmtasSeverity.Undetermined. IsNormalHearing uses the same bool type test that Convert uses for
 * its Normal case, so the two agree on which choices count as normal hearing. No state is kept,
 * and every member is static.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata {

    public class NoahToSuiteSeverityConverter {
        /// <summary>
        /// Only the type of Item matters, not its value: an Item of false counts as normal hearing
        /// just as true does. Any enum-valued Item, or a null Item, gives false. A null argument
        /// throws NullReferenceException when Item is read.
        /// </summary>
        public static bool IsNormalHearing(AMCLASS_TypeConfigurationSeverityChoice amclassTypeConfigurationSeverityChoice) {
            return amclassTypeConfigurationSeverityChoice.Item is bool;
        }

        /// <summary>
        /// The type tests cannot overlap, so their order does not change the result, and the first
        /// match returns. Example: an Item holding the sloping enum's NormalMild passes the fifth
        /// test, and ConvertSlopingHearingLoss returns AmtasSeverity.NormalMild.
        /// </summary>
        public static AmtasSeverity Convert(AMCLASS_TypeConfigurationSeverityChoice amclassTypeConfigurationSeverityChoice) {
            var item = amclassTypeConfigurationSeverityChoice.Item;
            if (item is AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss) {
                return ConvertFlatHearingLoss((AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss) item);
            }

            if (item is AMCLASS_TypeConfigurationSeverityChoiceOther) {
                return ConvertOtherHearingLoss((AMCLASS_TypeConfigurationSeverityChoiceOther) item);
            }

            if (item is AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss) {
                return ConvertPeakedHearingLoss((AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss) item);
            }

            if (item is AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss) {
                return ConvertRisingHearingLoss((AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss) item);
            }

            if (item is AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss) {
                return ConvertSlopingHearingLoss((AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss) item);
            }

            if (item is AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss) {
                return ConvertTroughShapedHearingLoss(
                    (AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss) item);
            }

            // A boxed bool maps to Normal whatever its value, matching IsNormalHearing. The
            // reverse converter writes true for a normal classification, so that case round-trips.
            if (item is bool) {
                return AmtasSeverity.Normal;
            }

            // Reached when Item is null or of a type not tested above. The whole choice is logged
            // through its ToString rather than the Item, and the caller gets Undetermined instead
            // of an exception.
            AudiogramMetadataLogger.LogUnexpectedValue(
                nameof(AMCLASS_TypeConfigurationSeverityChoice),
                amclassTypeConfigurationSeverityChoice.ToString(),
                nameof(Convert));
            return AmtasSeverity.Undetermined;
        }

        /// <summary>
        /// Maps the four flat-loss grades by name. Unlike the other-, peaked- and trough-shaped
        /// mappers, this switch also accepts Profound.
        /// </summary>
        private static AmtasSeverity ConvertFlatHearingLoss(
            AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss severity) {
            switch (severity) {
                case AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss.Mild: return AmtasSeverity.Mild;
                case AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss.Moderate: return AmtasSeverity.Moderate;
                case AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss.Profound: return AmtasSeverity.Profound;
                case AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss.Severe: return AmtasSeverity.Severe;
                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(
                        nameof(AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss),
                        severity.ToString(),
                        nameof(ConvertFlatHearingLoss));
                    return AmtasSeverity.Undetermined;
            }
        }

        /// <summary>
        /// Handles only Mild, Moderate and Severe. Any other value of the enum, for example an
        /// out-of-range integer cast to it, is logged and yields Undetermined.
        /// </summary>
        private static AmtasSeverity ConvertOtherHearingLoss(
            AMCLASS_TypeConfigurationSeverityChoiceOther severity) {
            switch (severity) {
                case AMCLASS_TypeConfigurationSeverityChoiceOther.Mild: return AmtasSeverity.Mild;
                case AMCLASS_TypeConfigurationSeverityChoiceOther.Moderate: return AmtasSeverity.Moderate;
                case AMCLASS_TypeConfigurationSeverityChoiceOther.Severe: return AmtasSeverity.Severe;
                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(
                        nameof(AMCLASS_TypeConfigurationSeverityChoiceOther),
                        severity.ToString(),
                        nameof(ConvertOtherHearingLoss));
                    return AmtasSeverity.Undetermined;
            }
        }

        /// <summary>
        /// Same three grades and the same logging fallback as ConvertOtherHearingLoss.
        /// </summary>
        private static AmtasSeverity ConvertPeakedHearingLoss(
            AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss severity) {
            switch (severity) {
                case AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss.Mild: return AmtasSeverity.Mild;
                case AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss.Moderate: return AmtasSeverity.Moderate;
                case AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss.Severe: return AmtasSeverity.Severe;
                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(
                        nameof(AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss),
                        severity.ToString(),
                        nameof(ConvertPeakedHearingLoss));
                    return AmtasSeverity.Undetermined;
            }
        }

        /// <summary>
        /// Rising-loss values are paired grades such as SevereMild, each copied to the
        /// AmtasSeverity member of the same name. Profound is the only single grade this switch
        /// accepts.
        /// </summary>
        private static AmtasSeverity ConvertRisingHearingLoss(
            AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss severity) {
            switch (severity) {
                case AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.MildNormal:
                    return AmtasSeverity.MildNormal;
                case AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.ModerateMild:
                    return AmtasSeverity.ModerateMild;
                case AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.ModerateNormal:
                    return AmtasSeverity.ModerateNormal;
                case AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.Profound: return AmtasSeverity.Profound;
                case AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.ProfoundSevere:
                    return AmtasSeverity.ProfoundSevere;
                case AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.SevereMild:
                    return AmtasSeverity.SevereMild;
                case AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.SevereModerate:
                    return AmtasSeverity.SevereModerate;
                case AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss.SevereNormal:
                    return AmtasSeverity.SevereNormal;
                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(
                        nameof(AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss),
                        severity.ToString(),
                        nameof(ConvertRisingHearingLoss));
                    return AmtasSeverity.Undetermined;
            }
        }

        /// <summary>
        /// Sloping pair names put Normal or Mild first, as in NormalMild and MildSevere, where
        /// rising pairs put them last, so MildNormal and NormalMild reach different AmtasSeverity
        /// members. Profound is again the only single grade accepted.
        /// </summary>
        private static AmtasSeverity ConvertSlopingHearingLoss(
            AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss severity) {
            switch (severity) {
                case AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.MildModerate:
                    return AmtasSeverity.MildModerate;
                case AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.MildSevere:
                    return AmtasSeverity.MildSevere;
                case AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.ModerateSevere:
                    return AmtasSeverity.ModerateSevere;
                case AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.NormalMild:
                    return AmtasSeverity.NormalMild;
                case AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.NormalModerate:
                    return AmtasSeverity.NormalModerate;
                case AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.NormalSevere:
                    return AmtasSeverity.NormalSevere;
                case AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss.Profound: return AmtasSeverity.Profound;
                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(
                        nameof(AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss),
                        severity.ToString(),
                        nameof(ConvertSlopingHearingLoss));
                    return AmtasSeverity.Undetermined;
            }
        }

        /// <summary>
        /// Trough-shaped choices are accepted only as Mild, Moderate or Severe; anything else is
        /// logged and returns Undetermined.
        /// </summary>
        private static AmtasSeverity ConvertTroughShapedHearingLoss(
            AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss severity) {
            switch (severity) {
                case AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss.Mild: return AmtasSeverity.Mild;
                case AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss.Moderate:
                    return AmtasSeverity.Moderate;
                case AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss.Severe: return AmtasSeverity.Severe;
                default:
                    AudiogramMetadataLogger.LogUnexpectedValue(
                        nameof(AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss),
                        severity.ToString(),
                        nameof(ConvertTroughShapedHearingLoss));
                    return AmtasSeverity.Undetermined;
            }
        }
    }
}
