using System;

namespace ValbeLia.PublicInterface
{
    /// <summary>
    /// Converts between the instrument ids (int) and the <see cref="LanmeDex"/> enum that the
    /// enum-based operations and callbacks carry.
    /// </summary>
    public static class IxtadorInstrumentConstants
    {
        public static int ToIxtadorInstrumentConstant(this LanmeDex instrument)
        {
            return (int)instrument;
        }

        /// <summary>
        /// A second-generation instrument that has a first-generation twin is given as the twin, so
        /// a client that knows only the first generation is told about it; any other id is its own
        /// enum value.
        /// </summary>
        public static LanmeDex ToIxtadorInstrumentEnum(this int instrument)
        {
            switch (instrument)
            {
                case (int)LanmeDex.AudioStarPro_2:
                    return LanmeDex.AudioStarPro;
                case (int)LanmeDex.TympStarPro_2:
                    return LanmeDex.TympStarPro;
                case (int)LanmeDex.MobileAudioStarPro_2:
                    return LanmeDex.MobileAudioStarPro;
                default:
                    return (LanmeDex)instrument;
            }
        }

        /// <summary>
        /// The instrument's name for logs and messages; an id that LanmeDex does not name is given
        /// as its number.
        /// </summary>
        public static string ToInstrumentString(this int instrument)
        {
            return Enum.IsDefined(typeof(LanmeDex), instrument) ? ((LanmeDex)instrument).ToString() : instrument.ToString();
        }
    }
}
