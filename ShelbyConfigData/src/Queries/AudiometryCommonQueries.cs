namespace ShelbyConfigData.Queries
{
    /// <summary>
    /// Extension getters shared by the tone and speech queries.
    /// </summary>
    public static class AudiometryCommonQueries
    {
        /// <summary>
        /// Get the audiometry test protocol; null when the configuration or its protocol node is
        /// missing, which the tone and speech getters report themselves.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static AudTestProtocolType GetAudTestProtocol(this IxtadorAudConfiguration config)
        {
            return config?.AudTestProtocol;
        }
    }
}
