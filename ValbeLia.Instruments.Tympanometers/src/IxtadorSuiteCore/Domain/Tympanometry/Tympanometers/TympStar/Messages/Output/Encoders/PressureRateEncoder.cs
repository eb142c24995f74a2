/*
 * Shares one fixed code table for the pump speed field, filled once by the private constructor and
 * used through Instance.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    /// <summary>
    /// Maps the one-character pump speed code, from '0' to '3', to a PressureRate.
    /// </summary>
    public sealed class PressureRateEncoder : OneCharEncoder<PressureRate>
    {
        #region Static members

        public static readonly PressureRateEncoder Instance = new PressureRateEncoder();

        #endregion

        #region Ctors

        private PressureRateEncoder()
        {
            // Codes rise with speed: '0' gives 12.5 daPa/s and '3' gives 600 daPa/s.
            Add('0', PressureRate._12Point5DaPaSec);
            Add('1', PressureRate._50DaPaSec);
            Add('2', PressureRate._200DaPaSec);
            Add('3', PressureRate._600DaPaSec);
        }

        #endregion
    }
}
