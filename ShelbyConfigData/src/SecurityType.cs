namespace ShelbyConfigData
{
    /// <summary>
    /// Security section of the configuration: the login policy and the users.
    /// </summary>
    public class SecurityType
    {
        public LoginPolicyEnum LoginPolicy { get; set; }

        public UserType[] Users { get; set; }
    }
}
