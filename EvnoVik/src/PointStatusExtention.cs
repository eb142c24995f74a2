/*
 * Converts a point status to a threshold status: Normal becomes Heard, NoResponse becomes
 * NotHeard, and DidNotTest carries over.
 */
namespace EvnoVik
{
    public static class PointStatusExtention
    {
        public static ThresholdStatus ToThresholdStatus(this PointStatus pointStatus) {
            var result = ThresholdStatus.Undefined;
            switch (pointStatus) {
                case PointStatus.Normal:
                    result = ThresholdStatus.Heard;
                    break;
                case PointStatus.NoResponse:
                    result = ThresholdStatus.NotHeard;
                    break;
                case PointStatus.DidNotTest:
                    result = ThresholdStatus.DidNotTest;
                    break;
                // Unknown shares the default branch, so any status added later also maps to
                // Undefined.
                case PointStatus.Unknown:
                default:
                    result = ThresholdStatus.Undefined;
                    break;
            }
            return result;
        }
    }
}
