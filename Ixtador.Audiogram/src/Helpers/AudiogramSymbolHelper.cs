using System.Collections.Generic;
using System.Linq;
using EvnoVik;

namespace Ixtador.Audiogram.Helpers
{
    /// <summary>
    /// Names the symbol templates of audiogram points. A name is read off the point's symbol image
    /// index: the ear (Left, Right, or Both for the shared symbols), then the kind, e.g.
    /// SymLeft_ACmasked_noResponse gives LeftAirMaskedNoResponse; the Weber symbols are images
    /// (WeberLeftIcon, WeberRightIcon, WeberBothIcon, WeberNrIcon).
    /// </summary>
    public static class AudiogramSymbolHelper
    {
        private static readonly Dictionary<string, string> Ears = new Dictionary<string, string>
        {
            { "SymLeft", "Left" },
            { "SymRight", "Right" },
            { "SymLeftRight", "Both" },
            { "Sym", "Both" },
        };

        private static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            { "AC", "Air" },
            { "ACmasked", "AirMasked" },
            { "BC", "Bone" },
            { "BCmasked", "BoneMasked" },
            { "BCforehead", "Forehead" },
            { "BCforeheadMasked", "ForeheadMasked" },
            { "NoSide", string.Empty },
            { "SF", "SoundFieldUnaided" },
            { "SFmasked", "SoundFieldUnaidedMasked" },
            { "SFaided", "SoundFieldHearingAid" },
            { "SFcochlear", "SoundFieldCochlearImplant" },
            { "MCL", "MostComfortableLevel" },
            { "UCL", "UncomfortableLevel" },
            { "TEN", "Ten" },
            { "Tinn", "Tinnitus" },
            { "VT", "Vt" },
            { "noResponse", "NoResponse" },
            { "Colored", "Colored" },
        };

        /// <summary>
        /// The symbol of a tone point, from whichever of its two image indexes is set.
        /// </summary>
        public static string GetSymbolTemplateName(AudTonePointRecord point)
        {
            return point.RightImageIndex != SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined
                ? GetSymbolTemplateName(point.RightImageIndex.ToString())
                : GetSymbolTemplateName(point.LeftImageIndex.ToString());
        }

        /// <summary>
        /// The symbol of an image index that SymbolType gave for the ear: a left ear's index counts
        /// in the left-ear symbols, any other in the right-ear ones.
        /// </summary>
        public static string GetSymbolTemplateName(EarSide earSide, int imageIndex)
        {
            return GetSymbolTemplateName(earSide == EarSide.Left
                ? ((SymbolImages.TEST_SYMBOL_LeftEar)imageIndex).ToString()
                : ((SymbolImages.TEST_SYMBOL_RightEar)imageIndex).ToString());
        }

        /// <summary>
        /// The addition drawn with the symbol of a tone point (see GetAudiogramSymbolAdditionTag).
        /// </summary>
        public static string GetSymbolAdditionTemplateName(AudTonePointRecord point)
        {
            return GetAudiogramSymbolAdditionTag(GetSymbolTemplateName(point), point.Wrapper.Condition.EarSide);
        }

        /// <summary>
        /// A no-response symbol gets the no-response arrow of its ear (LeftNoResponseArrow,
        /// RightNoResponseArrow or BothNoResponseArrow); other symbols, and the Weber images, which
        /// draw their own, get none.
        /// </summary>
        public static string GetAudiogramSymbolAdditionTag(string symbolName, EarSide earSide)
        {
            if (symbolName == null || !symbolName.Contains("NoResponse"))
            {
                return null;
            }

            switch (earSide)
            {
                case EarSide.Left:
                    return "LeftNoResponseArrow";
                case EarSide.Right:
                    return "RightNoResponseArrow";
                default:
                    return "BothNoResponseArrow";
            }
        }

        private static string GetSymbolTemplateName(string imageName)
        {
            switch (imageName)
            {
                case "SymLeft_Weber":
                    return "WeberLeftIcon";
                case "SymRight_Weber":
                    return "WeberRightIcon";
                case "SymLeftRight_Weber":
                    return "WeberBothIcon";
                case "SymLeftRight_Weber_noResponse":
                    return "WeberNrIcon";
            }

            // Undefined and unknown indexes have no symbol.
            var parts = imageName.Split('_');
            if (!Ears.ContainsKey(parts[0]) || parts.Length < 2 || parts.Skip(1).Any(p => !Kinds.ContainsKey(p)))
            {
                return null;
            }

            return Ears[parts[0]] + string.Concat(parts.Skip(1).Select(p => Kinds[p]));
        }
    }
}
