using System.Linq;

namespace EvnoVik
{
    /// <summary>
    /// A speech point refers to its measurement condition by GUID within its test.
    /// </summary>
    public static class SpeechPointsRecordExtention
    {
        public static SpeechMeasConditionsRecord GetMeasurementConditonRecord(this SpeechPointsRecord point, SpeechDataSpeechTest test)
        {
            return test?.SpeechMeasurementConditions?.FirstOrDefault(c => c != null && c.GUID == point.SpeechMeasConditionGUID);
        }

        /// <summary>
        /// The ear of the point's condition, or None when the test holds no such condition.
        /// </summary>
        public static EarSide GetEarSide(this SpeechPointsRecord point, SpeechDataSpeechTest test)
        {
            return point.GetMeasurementConditonRecord(test)?.EarSide ?? EarSide.Unknown;
        }

        /// <summary>
        /// The black sound-field rule of SpeechAudiogramDataItem.IsBlackSF: a free-field point with
        /// no masking signal whose ear is Both or whose status is Normal or NoResponse.
        /// </summary>
        public static bool UseBlackSFSymbol(this SpeechPointsRecord point, SpeechDataSpeechTest test)
        {
            var condition = point.GetMeasurementConditonRecord(test);
            return condition != null && condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField &&
                   !condition.MaskingSignalTypeSpecified &&
                   (condition.EarSide == EarSide.Both || point.SpeechPointStatus == PointStatus.Normal || point.SpeechPointStatus == PointStatus.NoResponse);
        }
    }
}
