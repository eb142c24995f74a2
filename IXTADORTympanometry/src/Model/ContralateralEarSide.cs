/*
 * Two-member enumeration, Stimulus and Probe, with Probe as the default; the private constructor
 * stops any other instance from being made.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public sealed class ContralateralEarSide : Enumeration<ContralateralEarSide>
    {
        static ContralateralEarSide()
        {
            DefaultValue = Probe;
        }

        public static readonly ContralateralEarSide Stimulus = new ContralateralEarSide("Stimulus");
        public static readonly ContralateralEarSide Probe = new ContralateralEarSide("Probe");

        private ContralateralEarSide(string moniker)
            : base(moniker)
        {
        }
    }
}
