/*
 * Bone setting kept in device settings and read back by GetBoneType.
 */
namespace ShelbyConfigData
{
    public enum BoneType
    {
        BC,
        BCForeHead,
    }
}
