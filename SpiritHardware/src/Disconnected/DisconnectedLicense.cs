/*
 * Licenses nothing except the AreYouSureTimeout general feature, which is granted for any module.
 */
using ZALNERO.Common.License;
using ZALNERO.Common.License.Enumerators;

namespace ZALNERO.Spirit.SpiritHardware.Disconnected
{
    internal class DisconnectedLicense : ILicense
    {
        public bool IsLicensed(Types module, Types features)
        {
            return false;
        }

        public bool SetLicenseKey(string licenseKeyParm)
        {
            // Reports success for any key without storing it, so GetLicenseKey never returns it.
            return true;
        }

        public string GetLicenseKey()
        {
            return "";
        }


        public bool IsLicensedGeneral(GeneralTypes module, GeneralTypes features)
        {
            if(features == GeneralTypes.AreYouSureTimeout)
                return true;

            return false;
        }
    }
}
