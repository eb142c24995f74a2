/*
 * Paper size choice; A4 is zero, so it is the type's default value.
 */
namespace ShelbyConfigData
{
    public enum PaperSizeType
    {
        A4,
        Letter,
    }
}
