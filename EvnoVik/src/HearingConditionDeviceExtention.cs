/*
 * Translates a device hearing condition into a ThCondition. Aided becomes HearingAid,
 * CochlearImplant keeps its name, and NoCondition and Unknown both become Undefined.
 */
namespace EvnoVik
{
    public static class HearingConditionDeviceExtention
    {
        public static ThCondition ToThCondition(this HearingConditionDevice hCondition) {
            var result = ThCondition.Unaided;
            switch (hCondition) {
                case HearingConditionDevice.Aided:
                    result = ThCondition.HearingAid;
                    break;
                case HearingConditionDevice.CochlearImplant:
                    result = ThCondition.CochlearImplant;
                    break;
                case HearingConditionDevice.NoCondition:
                    result = ThCondition.Undefined;
                    break;
                case HearingConditionDevice.Unknown:
                    result = ThCondition.Undefined;
                    break;
                // Catches every value not listed above, Unaided included, so the initial Unaided
                // assignment never survives on its own.
                default:
                    result = ThCondition.Unaided;
                    break;
            }
            return result;
        }
    }
}
