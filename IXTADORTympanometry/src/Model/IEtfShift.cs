/*
 * Pairs an admittance status with a pressure, both settable.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using ValbeLia.IxtadorCore.Framework;

    public interface IEtfShift
    {
        AdmittanceStatus Admittance { get; set; }

        Pressure Pressure { get; set; }
    }
}
