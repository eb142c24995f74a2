/*
 * Tests AudSpiritILicense on a hand-made device whose GetInterface looks interfaces up in a
 * dictionary keyed by type. In the first test the registered licence store refuses every key and
 * records what it was offered, and the remote audiometry denies every feature. The licence must
 * therefore read back empty, fail to write and grant nothing. The second test registers nothing,
 * so GetInterface returns null for both interfaces, and the licence must handle their absence with
 * the same results.
 */
using System;
using System.Collections.Generic;
using Ixtador.Spirit.ClinicInformation.Interface;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using Xunit;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.License;
using ZALNERO.Common.License.Enumerators;

namespace SpiritDeviceConnector.Tests
{
    /// <summary>
    /// A Spirit-I audiometer's licence, on a device set up by the test that holds no licence. The
    /// device source itself cannot be made here: its USB watcher needs a Windows message window.
    /// </summary>
    public class AudSpiritILicenseTests
    {
        private sealed class UnlicensedStore : ILicense
        {
            /// <summary>
            /// Every key passed to SetLicenseKey, in call order, so the test can see that the code
            /// was forwarded unchanged.
            /// </summary>
            public readonly List<string> Offered = new List<string>();
            public bool IsLicensed(Types module, Types features) => false;
            public bool SetLicenseKey(string licenseKeyParm)
            {
                Offered.Add(licenseKeyParm);
                // Refusing every key is what WriteSpiritILicense is expected to report as false.
                return false;
            }

            /// <summary>
            /// With an empty stored key, DeviceLicenseString is expected to stay empty after
            /// reading.
            /// </summary>
            public string GetLicenseKey() => string.Empty;
            public bool IsLicensedGeneral(GeneralTypes module, GeneralTypes features) => false;
        }

        private sealed class UnlicensedRemoteAudiometry : IIxtadorRemoteAudiometry
        {
            public Guid SessionID => Guid.Empty;
            public bool CheckFeatureLicense(string feature) => false;
            public string GetSessionData(int slot) => string.Empty;
            public void UpdateSessionData(string data) { }
            public int UpdateRemoteAudData(string data) => 0;
            public void ClearSession() { }
            public string GetCommandSchema() => string.Empty;
            public string GetDataSchema() => string.Empty;
            public double GetCdCalibrationLevel(string cd) => -1;
            public void WriteLog(string message) { }
        }

        private sealed class Device : IGeneralHardware
        {
            public readonly Dictionary<Type, object> Interfaces = new Dictionary<Type, object>();
            /// <summary>
            /// A fixed serial number; Connect accepts any number and always reports success.
            /// </summary>
            public long Serial => 4711;
            public bool Connected => true;
            public string ProductName => "AC40";
            public IMeasurement RunningMeasurement => null;
            public bool Connect(long serialnumber) => true;
            public void Disconnect() { }
            public T CreateMeasurement<T>() => default(T);
            /// <summary>
            /// Interfaces not registered come back as default(T), which is null for the interface
            /// types used here.
            /// </summary>
            public T GetInterface<T>() => Interfaces.TryGetValue(typeof(T), out var value) ? (T)value : default(T);
            public bool GetFeatureSupported(string name) => false;
            public event ConnectionLostDelegate ConnectionLost;
        }

        [Fact]
        public void ADeviceWithoutALicenceGetsNoFeatureAndRefusesACode()
        {
            var store = new UnlicensedStore();
            var device = new Device();
            device.Interfaces[typeof(ILicense)] = store;
            // Both interfaces the licence asks the device for are registered before it is
            // constructed.
            device.Interfaces[typeof(IIxtadorRemoteAudiometry)] = new UnlicensedRemoteAudiometry();
            var license = new AudSpiritILicense(device, null);

            // The licence is read before it is written, and the write is attempted even though the
            // read found nothing.
            license.ReadSpiritILicense();
            var written = license.WriteSpiritILicense("0000-1111-2222");

            Assert.False(written);
            // The write reached the store exactly once, with the code unchanged.
            Assert.Equal(new[] { "0000-1111-2222" }, store.Offered.ToArray());
            Assert.Equal(string.Empty, license.DeviceLicenseString);
            // Both registered interfaces deny every feature, so no feature may be granted.
            Assert.False(license.CheckFeatureLicense("Ixtador-Cloud Upload"));
        }

        [Fact]
        public void ADeviceWithoutALicenceStoreOrRemoteAudiometryHasNoLicence()
        {
            // Nothing is registered, so the device answers null for the licence store and for
            // remote audiometry.
            var license = new AudSpiritILicense(new Device(), null);

            license.ReadSpiritILicense();

            Assert.Equal(string.Empty, license.DeviceLicenseString);
            // With no store to hand the code to, the write must report false rather than throw.
            Assert.False(license.WriteSpiritILicense("0000-1111-2222"));
            Assert.False(license.CheckFeatureLicense("Ixtador-Cloud Upload"));
        }
    }
}
