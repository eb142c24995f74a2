/*
 * One Option per legend entry, 41 in all, grouped by prefix: Ac, Bc, BcForehead and BcUnspecified,
 * then SoundField, then MCL, UCL, TEN and Tinnitus, and finally the Generic pair and Weber. Most
 * groups repeat a base entry with NoResponse, Vibrotactile or Masked variants.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model
{
    public interface IAudiometryLegendOptions
    {
        /// <summary>
        /// Six Ac entries: unmasked and masked, each with NoResponse and Vibrotactile variants.
        /// </summary>
        Option AcUnmasked { get; set; }
        Option AcNoResponse { get; set; }
        Option AcVibrotactile { get; set; }
        Option AcMasked { get; set; }
        Option AcMaskedNoResponse { get; set; }
        Option AcMaskedVibrotactile { get; set; }

        Option BcUnmasked { get; set; }
        Option BcNoResponse { get; set; }
        Option BcVibrotactile { get; set; }
        Option BcMasked { get; set; }
        Option BcMaskedNoResponse { get; set; }
        Option BcMaskedVibrotactile { get; set; }

        Option BcForeheadUnmasked { get; set; }
        Option BcForeheadUnmaskedNoResponse { get; set; }
        Option BcForeheadUnmaskedVibrotactile { get; set; }
        Option BcForeheadMasked { get; set; }
        Option BcForeheadMaskedNoResponse { get; set; }
        Option BcForeheadMaskedVibrotactile { get; set; }

        /// <summary>
        /// Only three entries here, with no masked variants, unlike the Bc and BcForehead groups.
        /// </summary>
        Option BcUnspecified { get; set; }
        Option BcUnspecifiedNoResponse { get; set; }
        Option BcUnspecifiedVibrotactile { get; set; }

        /// <summary>
        /// Eight SoundField entries: plain, masked, hearing aid and cochlear, each paired with a
        /// NoResponse form, and none with a Vibrotactile form.
        /// </summary>
        Option SoundField { get; set; }
        Option SoundFieldMasked { get; set; }
        Option SoundFieldMaskedNoResponse { get; set; }
        Option SoundFieldNoResponse { get; set; }
        Option SoundFieldHearingAid { get; set; }
        Option SoundFieldHearingAidNoResponse { get; set; }
        Option SoundFieldCochlear { get; set; }
        Option SoundFieldCochlearNoResponse { get; set; }

        Option MCL { get; set; }
        Option MCLNoResponse { get; set; }
        Option UCL { get; set; }
        Option UCLNoResponse { get; set; }
        Option TEN { get; set; }
        Option TENNoResponse { get; set; }
        Option Tinnitus { get; set; }
        Option TinnitusNoResponse { get; set; }

        /// <summary>
        /// GenericNoResponse and GenericVibrotactile carry no test prefix.
        /// </summary>
        Option GenericNoResponse { get; set; }
        Option GenericVibrotactile { get; set; }

        Option Weber { get; set; }
        Option WeberNoResponse { get; set; }
    }
}
