// Stand-in for LicenseInterface.dll (not served): the licence interface of an instrument. It holds no
// implementation: an instrument answers it, and this stand-in grants nothing.
namespace ZALNERO.Common.License
{
    using ZALNERO.Common.License.Enumerators;

    public interface ILicense
    {
        bool IsLicensed(Types module, Types features);

        bool SetLicenseKey(string licenseKeyParm);

        string GetLicenseKey();

        bool IsLicensedGeneral(GeneralTypes module, GeneralTypes features);
    }
}

namespace ZALNERO.Common.License.Enumerators
{
    /// <summary>Licensed modules and features of an instrument; the project names none of them.</summary>
    public enum Types
    {
    }

    public enum GeneralTypes
    {
        AreYouSureTimeout
    }
}
