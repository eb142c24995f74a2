/*
 * Two channel values that take the default numbering, so Channel1 is 0 and Channel2 is 1.
 */
namespace IXTADOR.RemoteAudFramework.enums
{
    public enum Channel
    {
        Channel1,
        Channel2
    }
}
