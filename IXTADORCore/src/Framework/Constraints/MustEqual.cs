/*
 * Fails any value that is not equal to one fixed value.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class MustEqual<TValue> : IConstraint<TValue>
    {
        private readonly TValue mandatoryValue;

        public MustEqual(TValue value)
        {
            mandatoryValue = value;
        }

        public IEnumerable<Violation> Verify(TValue value)
        {
            // The static object.Equals accepts nulls on either side, so a null expected value
            // matches only a null input.
            return !Equals(mandatoryValue, value)
                ? ListUtil.CreateList(new Violation(string.Format(Resources.ValuesNotEqual, value, mandatoryValue)))
                : null;
        }
    }
}
