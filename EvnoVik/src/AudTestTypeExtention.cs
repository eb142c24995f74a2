/*
 * Maps an audiometric test type onto the pair of enums that describe a stored tone measurement: a
 * main measurement type and a sub-type. Callers need both, since TEN shares HL's main type and
 * differs only in its sub-type. The bilateral flag selects a separate sub-type for HL, MCL, UCL
 * and Tinn.
 */
namespace EvnoVik
{
    public static class AudTestTypeExtention
    {
        /// <summary>
        /// A TEN test is stored as an HL measurement; its TEN nature is kept in the sub-type.
        /// </summary>
        public static ToneMeasurementTypes ToToneMeasurementTypes(this AudTestType testType) {
            var result = ToneMeasurementTypes.Undefined;
            switch (testType) {
                case AudTestType.HL:
                case AudTestType.Ten:
                    result = ToneMeasurementTypes.HL;
                    break;
                case AudTestType.MCL:
                    result = ToneMeasurementTypes.MCL;
                    break;
                case AudTestType.UCL:
                    result = ToneMeasurementTypes.UCL;
                    break;
                case AudTestType.Tinn:
                    result = ToneMeasurementTypes.Tinn;
                    break;
                // Unknown test types give Undefined here, whereas ToSubMeasurementTypes gives HL
                // for the same input.
                default:
                    result = ToneMeasurementTypes.Undefined;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Values not listed fall to HL.
        /// </summary>
        public static SubMeasurementTypes ToSubMeasurementTypes(this AudTestType testType, bool isBilateral)
        {
            // With no default branch, this initial value is what unlisted test types return.
            var result = SubMeasurementTypes.HL;
            switch (testType) {
                case AudTestType.HL:
                    // For example, HL with isBilateral true gives HlSpeakerBilateral, and with
                    // false gives plain HL.
                    result = isBilateral ? SubMeasurementTypes.HlSpeakerBilateral : SubMeasurementTypes.HL;
                    break;
                case AudTestType.MCL:
                    result = isBilateral ? SubMeasurementTypes.MCLBlack : SubMeasurementTypes.MCL;
                    break;
                case AudTestType.UCL:
                    result = isBilateral ? SubMeasurementTypes.UCLBlack : SubMeasurementTypes.UCL;
                    break;
                case AudTestType.Tinn:
                    result = isBilateral ? SubMeasurementTypes.TinnBlack : SubMeasurementTypes.Tinn;
                    break;
                // The bilateral flag is ignored for TEN, which always yields TENNoise.
                case AudTestType.Ten:
                    result = SubMeasurementTypes.TENNoise;
                    break;
            }
            return result;
        }
    }
}
