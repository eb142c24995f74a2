/*
 * Encodes the four screening reflex tone frequencies as single digits from '0' to '3', ordered
 * from 500 Hz up to 4000 Hz.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    public sealed class ScreeningReflexFrequencyEncoder : OneCharEncoder<Stimulus>
    {
        #region Static members

        public static readonly ScreeningReflexFrequencyEncoder Instance = null;

        static ScreeningReflexFrequencyEncoder()
        {
            Instance = new ScreeningReflexFrequencyEncoder();

            // This table has no key for 250 Hz, so '0' means 500 Hz here, while StimulusEncoder
            // writes 500 Hz as ' 1'.
            Instance.Add('0', Stimulus.Tone500Hz);
            Instance.Add('1', Stimulus.Tone1000Hz);
            Instance.Add('2', Stimulus.Tone2000Hz);
            Instance.Add('3', Stimulus.Tone4000Hz);
        }

        #endregion
    }
}
