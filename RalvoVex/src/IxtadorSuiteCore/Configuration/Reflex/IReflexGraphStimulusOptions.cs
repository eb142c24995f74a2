/*
 * One Option per reflex graph stimulus, thirteen in all: five pure tones from 250 to 4000 Hz, low,
 * high, broad and narrow band noise, then click, external, non-acoustic and multi-tone.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
    public interface IReflexGraphStimulusOptions
    {
        Option Tone250Hz { get; set; }

        Option Tone500Hz { get; set; }

        Option Tone1000Hz { get; set; }

        Option Tone2000Hz { get; set; }

        Option Tone4000Hz { get; set; }

        Option LowBandNoise { get; set; }

        Option HighBandNoise { get; set; }

        Option BroadBandNoise { get; set; }

        Option Click { get; set; }

        Option External { get; set; }

        Option NonAcoustic { get; set; }

        Option MultiTone { get; set; }

        Option NarrowBandNoise { get; set; }
    }
}
