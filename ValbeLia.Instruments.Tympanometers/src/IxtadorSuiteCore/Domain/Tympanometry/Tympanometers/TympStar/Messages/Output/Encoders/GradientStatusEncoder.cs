using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    /// <summary>
    /// Maps the one-character gradient code: '0' for none, '1' for the tympanometric width in daPa and '2' for the ratio in ml.
    /// </summary>
    public sealed class GradientStatusEncoder : OneCharEncoder<GradientStatus>
    {
        #region Static members

        public static readonly GradientStatusEncoder Instance = new GradientStatusEncoder();

        #endregion

        #region Ctors

        private GradientStatusEncoder()
        {
            Add('0', GradientStatus.Off);
            Add('1', GradientStatus.TympWithDaPa);
            Add('2', GradientStatus.RatioMl);
        }

        #endregion
    }
}
