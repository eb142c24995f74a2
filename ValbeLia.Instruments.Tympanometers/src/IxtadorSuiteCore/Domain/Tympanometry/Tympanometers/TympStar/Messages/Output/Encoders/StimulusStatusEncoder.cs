/*
 * Encodes the stimulus ear mode as one digit: '0' ipsilateral, '1' steady contralateral, '2'
 * pulsed contralateral. The shared instance is filled by the static constructor.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    public sealed class StimulusStatusEncoder : OneCharEncoder<StimulusEarStatus>
    {
        #region Static members

        public static readonly StimulusStatusEncoder Instance = null;

        static StimulusStatusEncoder()
        {
            Instance = new StimulusStatusEncoder();

            Instance.Add('0', StimulusEarStatus.Ipsilateral);
            Instance.Add('1', StimulusEarStatus.SteadyContralateral);
            Instance.Add('2', StimulusEarStatus.PulsedContralateral);
        }

        #endregion
    }
}
