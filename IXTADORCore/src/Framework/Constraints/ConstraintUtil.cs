using System;
using System.Collections.Generic;
using NLog;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
    public class ConstraintUtil
    {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Verifies the constraint for the given value.
		/// </summary>
		/// <typeparam name="TValue"> Type parameter for the Value. </typeparam>
		/// <param name="constraint"> The constraint to use for verification. </param>
		/// <param name="value"> The value to verify. </param>
		/// <returns> The value passed in if norviolations were detected. </returns>
		public static TValue Verify<TValue>(IConstraint<TValue> constraint, TValue value)
		{
			if (constraint == null)
			{
				return value;
			}

			var violations = constraint.Verify(value);
			if (violations != null)
			{
				// Violations are only logged when debug logging is on, though they are logged at
				// error level.
				if (Logger.IsDebugEnabled)
				{
					foreach (var violation in violations)
					{
						Logger.Error($"Constraint violation: {violation}, value {value}");
					}
				}

				throw new ConstraintException(violations);
			}

			return value;
		}

		/// <summary>
		/// Verifies the constraint for the given value.
		/// </summary>
		/// <typeparam name="TValue"> Type parameter for the Value. </typeparam>
		/// <param name="constraints"> The constraints to use for verification. </param>
		/// <param name="value"> The value to verify. </param>
		/// <returns> The value passed in if norviolations were detected. </returns>
		public static IEnumerable<Violation> Verify<TValue>(IEnumerable<IConstraint<TValue>> constraints, TValue value)
		{
			var violationsAccumulator = new List<Violation>();

			foreach (var constraint in constraints)
			{
				var violations = constraint.Verify(value);

				if (violations != null)
				{
					violationsAccumulator.AddRange(violations);
				}
			}

			if (violationsAccumulator.Count > 0)
			{
				return violationsAccumulator;
			}

			return null;
		}
	}
}
