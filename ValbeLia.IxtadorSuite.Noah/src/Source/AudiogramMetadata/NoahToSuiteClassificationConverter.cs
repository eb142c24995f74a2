/*
 * Picks an AMTAS hearing classification from the runtime type of the AMCLASS
 * configuration-severity choice's Item, one hearing-loss shape per choice type. Unmatched items
 * are logged and give Unknown.
 */
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata
{
    public class NoahToSuiteClassificationConverter
    {
        public static AmtasHearingClassification Convert(
            AMCLASS_TypeConfigurationSeverityChoice amclassTypeConfigurationSeverityChoice)
        {
            // Each check below tests a distinct type, so their order does not change the result.
            var item = amclassTypeConfigurationSeverityChoice.Item;

            if (item is AMCLASS_TypeConfigurationSeverityChoiceFlatHearingLoss)
            {
                return AmtasHearingClassification.FlatHearingLoss;
            }
            
            if (item is AMCLASS_TypeConfigurationSeverityChoiceOther)
            {
                return AmtasHearingClassification.Other;
            }

            if (item is AMCLASS_TypeConfigurationSeverityChoicePeakedHearingLoss)
            {
                return AmtasHearingClassification.PeakedHearingLoss;
            }

            if (item is AMCLASS_TypeConfigurationSeverityChoiceRisingHearingLoss)
            {
                return AmtasHearingClassification.RisingHearingLoss;
            }

            if (item is AMCLASS_TypeConfigurationSeverityChoiceSlopingHearingLoss)
            {
                return AmtasHearingClassification.SlopingHearingLoss;
            }

            if (item is AMCLASS_TypeConfigurationSeverityChoiceTroughShapedHearingLoss)
            {
                return AmtasHearingClassification.TroughShapedHearingLoss;
            }

            // A bool Item maps to Normal whatever its value, so false also gives Normal.
            if (item is bool)
            {
                return AmtasHearingClassification.Normal;
            }

            // A null Item, or an Item of any other type, falls through to here. The log records
            // the choice object's ToString and the result is Unknown.
            AudiogramMetadataLogger.LogUnexpectedValue(nameof(AMCLASS_TypeConfigurationSeverityChoice), amclassTypeConfigurationSeverityChoice.ToString(), "Convert");
            
            return AmtasHearingClassification.Unknown;
        }
    }
}
