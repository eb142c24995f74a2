/*
 * Defines a two-valued On/Off enumeration with Off as the default; construction is private, so
 * only the On and Off instances exist.
 */
using ValbeLia.IxtadorCore.Framework;
using Resources = ValbeLia.IxtadorCore.Properties.Resources;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public sealed class OnOff : Enumeration<OnOff>
    {
        public static readonly OnOff On = new OnOff("On", "On");
        public static readonly OnOff Off = new OnOff("Off", "Off");

        static OnOff()
        {
            DefaultValue = Off;
        }

        private OnOff(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }
    }
}
