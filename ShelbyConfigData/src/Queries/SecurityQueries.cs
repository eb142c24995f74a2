using System.Collections.Generic;

namespace ShelbyConfigData.Queries
{
    /// <summary>
    /// Extension getters over the security section: login policy and the user list.
    /// </summary>
    public static class SecurityQueries
    {
        #region Security
        /// <summary>
        /// Get the security Type.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static SecurityType GetSecurityType(this IxtadorAudConfiguration config)
        {
            // Throws a configuration error when the configuration or its Security node is null.
            ProtocolErrorHandling.CheckError(config, config?.Security, "SecurityType", true);
            return config?.Security;
        }

        /// <summary>
        /// Get the login policy.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static LoginPolicyEnum GetLoginPolicy(this IxtadorAudConfiguration config)
        {
            // The value type is read directly; the check above guarantees Security is non-null.
            return GetSecurityType(config).LoginPolicy;
        }

        /// <summary>
        /// Get the users.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static IEnumerable<UserType> GetUsers(this IxtadorAudConfiguration config)
        {
            // Null when the Users node is absent, not an empty sequence.
            return GetSecurityType(config)?.Users;
        }
        #endregion
    }
}
