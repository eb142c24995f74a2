/*
 * Output choices, numbered implicitly from zero in declared order.
 */
namespace ShelbyConfigData
{
    public enum OutputType
    {
        Phone,
        HfPhone,
        BoneMastoid,
        BoneForehead,
        Speaker,
        Insert,
    }
}
