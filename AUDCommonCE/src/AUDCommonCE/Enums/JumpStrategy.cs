/*
 * Three jump strategies, None, Butterfly and Bottom, numbered 0 to 2.
 */
namespace AUDCommonCE.Enums
{
    public enum JumpStrategy
    {
        None = 0, 
        Butterfly = 1, 
        Bottom = 2,
    }
}
