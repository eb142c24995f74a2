namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection
{
    using Ixtador.Spirit.ClinicInformation.Interface;
    using ZALNERO.Common.GeneralHardware;
    using ZALNERO.Common.License;

    /// <summary>
    /// The licence of a Spirit-I audiometer's extended features. Its licence code is kept in the
    /// instrument's licence store, and the instrument tells whether a feature is licensed.
    /// </summary>
    public class AudSpiritILicense
    {
        private readonly IGeneralHardware spiritHardware;

        private readonly SpiritDeviceSource deviceSource;

        public AudSpiritILicense(IGeneralHardware spiritHardware, SpiritDeviceSource deviceSource)
        {
            this.spiritHardware = spiritHardware;
            this.deviceSource = deviceSource;
        }

        /// <summary>
        /// Gets the licence code stored in the instrument; empty until it is read, or when the
        /// instrument holds none.
        /// </summary>
        public string DeviceLicenseString { get; private set; } = string.Empty;

        public void ReadSpiritILicense()
        {
            this.DeviceLicenseString = this.spiritHardware.GetInterface<ILicense>()?.GetLicenseKey() ?? string.Empty;
        }

        public bool CheckFeatureLicense(string feature)
        {
            return this.spiritHardware.GetInterface<IIxtadorRemoteAudiometry>()?.CheckFeatureLicense(feature) == true;
        }

        /// <summary>
        /// Stores a licence code in the instrument and reads the licensed features again; false when
        /// the instrument has no licence store or refuses the code.
        /// </summary>
        public bool WriteSpiritILicense(string licenseCode)
        {
            var license = this.spiritHardware.GetInterface<ILicense>();
            if (license == null || !license.SetLicenseKey(licenseCode))
            {
                return false;
            }

            this.ReadSpiritILicense();
            this.deviceSource.UpdateExtendedLicenseList();
            return true;
        }
    }
}
