/*
 * Verifies a value and yields any rule violations it finds.
 */
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public interface IConstraint<in TValue>
    {
        IEnumerable<Violation> Verify(TValue value);
    }
}
