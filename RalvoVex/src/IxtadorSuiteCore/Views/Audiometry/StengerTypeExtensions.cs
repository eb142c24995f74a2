/*
 * Maps the device's StengerType to the domain Stenger: Plus becomes Positive, Minus becomes
 * Negative, and any other value becomes null, which the stenger view model shows as its off
 * choice.
 */
using EvnoVik;
using Stenger = ValbeLia.GaldaLin.Domain.Model.Stenger;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    public static class StengerTypeExtensions
    {
        public static Stenger ToStenger(this StengerType stengerType)
        {
            switch (stengerType)
            {
                case StengerType.Plus:
                    return Stenger.Positive;
                case StengerType.Minus:
                    return Stenger.Negative;
                default:
                    return null;
            }
        }
    }
}
