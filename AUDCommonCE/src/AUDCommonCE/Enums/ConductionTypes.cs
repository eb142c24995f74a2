/*
 * Seven conduction types numbered 0 to 6, with None as 4.
 */
namespace AUDCommonCE.Enums
{
    public enum ConductionTypes
    {
        AC = 0,
        BC = 1,
        FF = 2,
        IP = 3,
        None = 4,
        HiFreqPhone = 5,
        BCForeHead = 6
    }
}
