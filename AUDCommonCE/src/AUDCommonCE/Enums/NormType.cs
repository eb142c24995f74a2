/*
 * Two norm types: Phone is 0 and FF is 1.
 */
namespace AUDCommonCE.Enums
{
    public enum NormType
    {
        Phone = 0,
        FF = 1,
    }
}
