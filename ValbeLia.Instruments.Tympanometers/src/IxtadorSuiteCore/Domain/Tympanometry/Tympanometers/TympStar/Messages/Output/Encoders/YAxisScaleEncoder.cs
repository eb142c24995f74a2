/*
 * Maps digits '0' through '7' to YAxisScale.Scale0 through Scale7, one character per scale, in a
 * shared instance that the static constructor fills.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    public sealed class YAxisScaleEncoder : OneCharEncoder<YAxisScale>
    {
        #region Static members

        public static readonly YAxisScaleEncoder Instance = null;

        static YAxisScaleEncoder()
        {
            Instance = new YAxisScaleEncoder();

            // Each key digit matches the number in the scale name, so '5' decodes to Scale5.
            // Unlike YAxisScaleReflexEncoder, this table has no entries for '8' or '9'.
            Instance.Add('0', YAxisScale.Scale0);
            Instance.Add('1', YAxisScale.Scale1);
            Instance.Add('2', YAxisScale.Scale2);
            Instance.Add('3', YAxisScale.Scale3);
            Instance.Add('4', YAxisScale.Scale4);
            Instance.Add('5', YAxisScale.Scale5);
            Instance.Add('6', YAxisScale.Scale6);
            Instance.Add('7', YAxisScale.Scale7);
        }

        #endregion
    }
}
