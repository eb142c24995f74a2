/*
 * Shares one fixed code table for the admittance field; the private constructor fills it once, so
 * callers use Instance.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    /// <summary>
    /// Maps the one-character admittance code, from '0' to '3', to an AdmittanceStatus.
    /// </summary>
    public sealed class AdmittanceEncoder : OneCharEncoder<AdmittanceStatus>
    {
        #region Static members

        public static readonly AdmittanceEncoder Instance = new AdmittanceEncoder();

        #endregion

        #region Ctors

        private AdmittanceEncoder()
        {
            // Each code names exactly one status, so '3' decodes to Bg.
            Add('0', AdmittanceStatus.Y);
            Add('1', AdmittanceStatus.B);
            Add('2', AdmittanceStatus.G);
            Add('3', AdmittanceStatus.Bg);
        }

        #endregion
    }
}
