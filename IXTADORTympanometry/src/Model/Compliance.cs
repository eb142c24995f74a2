/*
 * Double value whose unit the constructor always fixes to Unit.MlMmho.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public class Compliance : UnitizedValue<double>
    {
        public Compliance(double value) : base(value, Unit.MlMmho)
        {
        }
    }
}
