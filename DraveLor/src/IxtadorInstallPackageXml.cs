/*
 * Read-only component version strings and a settable software version describe an updatable
 * device; the Imp variant adds one more version string.
 */
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace PackageInstall
{
    public interface IIxtadorUpdaterDevice
    {
        string OsVersion { get; }
        string McuVersion { get; }
        string EbootVersion { get; }
        string DspAudVersion { get; }
        string SoftwareVersion { get; set; }
        bool IsImpDevice { get; }
    }

    public interface IIxtadorUpdaterImpDevice : IIxtadorUpdaterDevice
    {
        string DspImpVersion { get; }
    }
}
