namespace ShelbyConfigData
{
    /// <summary>
    /// One user of the security section. The Queries hand the users on as a whole and no caller reads
    /// a member of one, so none is written.
    /// </summary>
    public class UserType
    {
    }
}
