/*
 * Conditions Unaided, HearingAid and CochlearImplant as 0 to 2, with Undefined as -1.
 */
namespace AUDCommonCE.Enums
{
    public enum ThCondition
    {
        Undefined = -1,
        Unaided = 0,
        HearingAid = 1,
        CochlearImplant = 2
    }
}
