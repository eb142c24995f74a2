/*
 * Login policy read from security settings by GetLoginPolicy; None is zero.
 */
namespace ShelbyConfigData
{
    public enum LoginPolicyEnum
    {
        None,
        NameRequired,
        NameAndPasswordRequired,
    }
}
