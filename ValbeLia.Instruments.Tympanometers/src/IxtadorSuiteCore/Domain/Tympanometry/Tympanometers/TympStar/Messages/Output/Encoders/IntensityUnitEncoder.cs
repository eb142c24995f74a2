using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    /// <summary>
    /// Maps the one-character intensity unit code: '0' for dB HL, '1' for dB HL* and '2' for dB SPL.
    /// </summary>
    public sealed class IntensityUnitEncoder : OneCharEncoder<IntensityUnit>
    {
        #region Static members

        public static readonly IntensityUnitEncoder Instance = new IntensityUnitEncoder();

        #endregion

        #region Ctors

        private IntensityUnitEncoder()
        {
            Add('0', IntensityUnit.HearingLevel);
            Add('1', IntensityUnit.HearingLevelAsterisk);
            Add('2', IntensityUnit.SoundPressureLevel);
        }

        #endregion
    }
}
