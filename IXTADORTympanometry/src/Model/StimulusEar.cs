/*
 * Stimulus ear choices Ipsi, Contra and None, with Ipsi as the default; the private constructor
 * keeps these three the only instances.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public sealed class StimulusEar : Enumeration<StimulusEar>
    {
        static StimulusEar()
        {
            DefaultValue = Ipsi;
        }

        public static readonly StimulusEar Ipsi = new StimulusEar("Ipsi");
        public static readonly StimulusEar Contra = new StimulusEar("Contra");
        public static readonly StimulusEar None = new StimulusEar("None");

        private StimulusEar(string moniker)
            : base(moniker)
        {
        }
    }
}
