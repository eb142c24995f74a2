/*
 * Defines two fixed alert values, NONE and HIGH, with monikers only and no localized label; unlike
 * most of these enumerations, its DefaultValue is null rather than None.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public sealed class DistractionAlert : Enumeration<DistractionAlert>
    {
        public static readonly DistractionAlert None;

        public static readonly DistractionAlert High;

        static DistractionAlert()
        {
            None = new DistractionAlert("NONE");
            High = new DistractionAlert("HIGH");

            DefaultValue = null;
        }

        DistractionAlert(string moniker)
            : base(moniker)
        {
        }
    }
}
