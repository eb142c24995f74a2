/*
 * Reads two properties off a presentation type. FM and FMPulsed count as warble tones, and only FM
 * and Steady are continuous, so every other type reports Multi pulses.
 */
namespace EvnoVik
{
    public static class SignalPresentationTypeExtention 
    {
        public static bool IsWarbleTone(this SignalPresentationType presentationType) {
            return presentationType == SignalPresentationType.FM || presentationType == SignalPresentationType.FMPulsed;
        }

        public static PulseType ToPulseType(this SignalPresentationType presentationType) {
            if (presentationType == SignalPresentationType.FM || presentationType == SignalPresentationType.Steady) {
                return PulseType.Continuous;
            } else {
                return PulseType.Multi;
            }
        }
    }
}
