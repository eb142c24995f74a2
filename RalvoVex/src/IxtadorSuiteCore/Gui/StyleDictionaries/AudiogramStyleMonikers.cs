/*
 * String keys for seven hearing-loss styles, Normal through Profound. Each value is its constant's
 * name without the Moniker suffix; for example, MildHearingLossStyleMoniker holds
 * MildHearingLossStyle.
 */
namespace ValbeLia.IxtadorSuiteCore.Gui.StyleDictionaries
{
    public static class AudiogramStyleMonikers
    {
        public const string SevereHearingLossStyleMoniker = "SevereHearingLossStyle";
        public const string ProfoundHearingLossStyleMoniker = "ProfoundHearingLossStyle";
        public const string ModerateHearingLossStyleMoniker = "ModerateHearingLossStyle";
        public const string ModeratelySevereHearingLossStyleMoniker = "ModeratelySevereHearingLossStyle";
        public const string MildHearingLossStyleMoniker = "MildHearingLossStyle";
        public const string SlightHearingLossStyleMoniker = "SlightHearingLossStyle";
        public const string NormalHearingLossStyleMoniker = "NormalHearingLossStyle";
    }
}
