/*
 * Translates a speech test type into four related codes: an IXTADOR measurement type, a
 * sub-measurement type, a SpiritI_WaveSpeechType and a WRX comment string. Each is a separate
 * switch whose default returns the same as the UnKnown case, so unlisted values behave like
 * UnKnown.
 */
namespace EvnoVik
{
    public static class SpeechTestTypeExtension 
    {
        /// <summary>
        /// Names carry over one to one; only UnKnown and unlisted values become Undefined.
        /// </summary>
        public static IXTADORSpeechMeasurementTypes ToIxtadorMeasurementType(this SpeechTestType stt) {
            switch (stt) {
                case SpeechTestType.UnKnown:
                    return IXTADORSpeechMeasurementTypes.Undefined;
                case SpeechTestType.SRT:
                    return IXTADORSpeechMeasurementTypes.SRT;
                case SpeechTestType.SDT:
                    return IXTADORSpeechMeasurementTypes.SDT;
                case SpeechTestType.WRS:
                    return IXTADORSpeechMeasurementTypes.WRS;
                case SpeechTestType.SRS:
                    return IXTADORSpeechMeasurementTypes.SRS;
                case SpeechTestType.MCL:
                    return IXTADORSpeechMeasurementTypes.MCL;
                case SpeechTestType.UCL:
                    return IXTADORSpeechMeasurementTypes.UCL;
                default:
                    return IXTADORSpeechMeasurementTypes.Undefined;
            }
        }

        public static SubMeasurementTypes ToSubMeasurementType(this SpeechTestType stt) {
            switch (stt) {
                case SpeechTestType.UnKnown:
                    return SubMeasurementTypes.Undefined;
                // SRT, SDT, WRS and SRS share HL, while MCL and UCL each keep their own sub type.
                case SpeechTestType.SRT:
                case SpeechTestType.SDT:
                case SpeechTestType.WRS:
                case SpeechTestType.SRS:
                    return SubMeasurementTypes.HL;
                case SpeechTestType.MCL:
                    return SubMeasurementTypes.MCL;
                case SpeechTestType.UCL:
                    return SubMeasurementTypes.UCL;
                default:
                    return SubMeasurementTypes.Undefined;
            }
        }

        public static SpiritI_WaveSpeechType ToSpiritI_WaveSpeechType(this SpeechTestType stt) {
            switch (stt) {
                case SpeechTestType.UnKnown:
                case SpeechTestType.SRT:
                case SpeechTestType.SDT:
                case SpeechTestType.WRS:
                case SpeechTestType.MCL:
                case SpeechTestType.UCL:
                    return SpiritI_WaveSpeechType.Words;
                // Only SRS gives Sentences; every other test, UnKnown included, uses Words.
                case SpeechTestType.SRS:
                    return SpiritI_WaveSpeechType.Sentences;
                default:
                    return SpiritI_WaveSpeechType.Words;
            }
        }

        /// <summary>
        /// Only SDT, WRS and SRS carry a code, and the numbers do not follow declaration order (SDT
        /// is WR3). Every other test gets an empty string, never null.
        /// </summary>
        public static string ToWrxComment(this SpeechTestType stt) {
            switch (stt) {
                case SpeechTestType.UnKnown:
                case SpeechTestType.SRT:
                case SpeechTestType.MCL:
                case SpeechTestType.UCL:
                    return string.Empty;
                case SpeechTestType.SDT:
                    return "WR3";
                case SpeechTestType.WRS:
                    return "WR1";
                case SpeechTestType.SRS:
                    return "WR2";
                default:
                    return string.Empty;
            }
        }
    }
}
