/*
 * Rejects a null reference with a single violation whose message comes from resources; any other
 * value returns null, which means the value passed.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    /// <summary>
    /// The class constraint restricts T to reference types, so value types cannot use it.
    /// </summary>
    public class NotNullConstraint<T> : IConstraint<T> where T : class
    {
        /// <summary>
        /// Only null fails; an empty string passes.
        /// </summary>
        public IEnumerable<Violation> Verify(T value)
        {
            return value != null
                ? null
                : ListUtil.CreateList(new Violation(Resources.ValueMustNotBeNullMessage));
        }
    }
}
