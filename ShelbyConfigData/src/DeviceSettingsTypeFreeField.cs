namespace ShelbyConfigData
{
    /// <summary>
    /// Free field (speaker) settings of the device.
    /// </summary>
    public class DeviceSettingsTypeFreeField
    {
        public int FreeFieldRoutingDefault { get; set; }
    }
}
