/*
 * Maps digits '0' through '9' to YAxisScaleReflex.Scale0 through Scale9, so all ten digits of the
 * single-character field are used.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    public sealed class YAxisScaleReflexEncoder : OneCharEncoder<YAxisScaleReflex>
    {
        #region Static members

        /// <summary>
        /// Instance starts as null and is replaced in the static constructor. That constructor
        /// finishes before any code can read Instance, so the Add calls below never act on null.
        /// </summary>
        public static readonly YAxisScaleReflexEncoder Instance = null;

        static YAxisScaleReflexEncoder()
        {
            Instance = new YAxisScaleReflexEncoder();

            // The key digit equals the scale's number, so '9' decodes to Scale9 and Scale3 encodes
            // as '3'.
            Instance.Add('0', YAxisScaleReflex.Scale0);
            Instance.Add('1', YAxisScaleReflex.Scale1);
            Instance.Add('2', YAxisScaleReflex.Scale2);
            Instance.Add('3', YAxisScaleReflex.Scale3);
            Instance.Add('4', YAxisScaleReflex.Scale4);
            Instance.Add('5', YAxisScaleReflex.Scale5);
            Instance.Add('6', YAxisScaleReflex.Scale6);
            Instance.Add('7', YAxisScaleReflex.Scale7);
            Instance.Add('8', YAxisScaleReflex.Scale8);
            Instance.Add('9', YAxisScaleReflex.Scale9);
        }

        #endregion
    }
}
