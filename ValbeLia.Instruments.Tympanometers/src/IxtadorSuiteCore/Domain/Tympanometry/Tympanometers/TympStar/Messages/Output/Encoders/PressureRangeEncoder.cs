using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    /// <summary>
    /// The pressure range is a single character: '0' for the normal range and '1' for the wide range.
    /// </summary>
    public sealed class PressureRangeEncoder : OneCharEncoder<PressureRange>
    {
        #region Static members

        public static readonly PressureRangeEncoder Instance = new PressureRangeEncoder();

        #endregion

        #region Ctors

        private PressureRangeEncoder()
        {
            Add('0', PressureRange.Normal);
            Add('1', PressureRange.Wide);
        }

        #endregion
    }
}
