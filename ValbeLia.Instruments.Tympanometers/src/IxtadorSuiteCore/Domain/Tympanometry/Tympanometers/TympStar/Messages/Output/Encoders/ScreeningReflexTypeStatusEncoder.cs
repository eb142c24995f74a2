/*
 * Encodes which ear gets the screening reflex stimulus as one digit: '0' off, '1' ipsilateral, '2'
 * contralateral, '3' both.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    public sealed class ScreeningReflexTypeStatusEncoder : OneCharEncoder<ScreeningStimulusEarStatus>
    {
        #region Static members

        public static readonly ScreeningReflexTypeStatusEncoder Instance = null;

        static ScreeningReflexTypeStatusEncoder()
        {
            Instance = new ScreeningReflexTypeStatusEncoder();

            // Here '0' means Off, but StimulusStatusEncoder uses '0' for Ipsilateral, so the same
            // digit decodes differently depending on the encoder.
            Instance.Add('0', ScreeningStimulusEarStatus.Off);
            Instance.Add('1', ScreeningStimulusEarStatus.Ipsilateral);
            Instance.Add('2', ScreeningStimulusEarStatus.Contralateral);
            Instance.Add('3', ScreeningStimulusEarStatus.IpsiAndContralateral);
        }

        #endregion
    }
}
