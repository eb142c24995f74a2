namespace ShelbyConfigData
{
    /// <summary>
    /// Root of the audiometer configuration (XML-serialized). Holds the audiometry test protocol, the
    /// device settings and the security section that the Queries read.
    /// </summary>
    public class IxtadorAudConfiguration
    {
        public AudTestProtocolType AudTestProtocol { get; set; }

        public DeviceSettingsType DeviceSettings { get; set; }

        public SecurityType Security { get; set; }
    }
}
