/*
 * Combines several constraints into one. Verify runs each held constraint on the value through
 * ConstraintUtil and returns all their violations together, or null when none report any. A null
 * array or sequence gives an empty composite that accepts every value.
 */
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
	public class Constraint<TValue> : IConstraint<TValue>
	{
		private readonly List<IConstraint<TValue>> constraints;

		public Constraint()
		{
			constraints = new List<IConstraint<TValue>>();
		}

		public Constraint(params IConstraint<TValue>[] constraints)
		{
			this.constraints = constraints == null
								?
								   new List<IConstraint<TValue>>()
								:
								   new List<IConstraint<TValue>>(constraints);
		}

		public Constraint(IEnumerable<IConstraint<TValue>> constraints)
		{
			this.constraints = constraints == null
								?
								   new List<IConstraint<TValue>>()
								:
								   new List<IConstraint<TValue>>(constraints);
		}

		public IEnumerable<Violation> Verify(TValue value)
		{
			return ConstraintUtil.Verify(constraints, value);
		}
	}
}
