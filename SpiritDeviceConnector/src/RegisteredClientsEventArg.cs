namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection
{
    /// <summary>
    /// Asks the subscribers of SpiritDeviceSource.WantRegisteredClients how many clients will take the
    /// session that the device wants to send; each subscriber adds its clients to Count.
    /// </summary>
    public class RegisteredClientsEventArg
    {
        public SpiritDeviceSource SpiritDeviceSource { get; set; }

        public int Count { get; set; }
    }
}
