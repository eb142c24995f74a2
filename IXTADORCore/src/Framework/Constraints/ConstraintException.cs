using System.Collections.Generic;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Constraints
{
	/// <summary>
	/// Exception raised when a violation of constraints is detected.
	/// </summary>
	public class ConstraintException : FrameworkException
	{
		/// <summary>
		/// Never null; an empty list when no violations were supplied.
		/// </summary>
		private readonly List<Violation> violations;

		/// <summary>
		/// Constructs a ConstraintException.
		/// </summary>
		/// <param name="violations"> The violations that caused the exception to be thrown. </param>
		public ConstraintException(IEnumerable<Violation> violations)
		{
			var _violations = new List<Violation>();
			if (violations != null)
			{
				_violations.AddRange(violations);
			}

			this.violations = _violations;
		}

		/// <summary>
		/// Constructs a ConstraintException.
		/// </summary>
		/// <param name="violation"> The violation that caused the exception to be thrown. </param>
		public ConstraintException(Violation violation)
		{
			var _violations = new List<Violation>();
			if (violation != null)
			{
				_violations.Add(violation);
			}

			violations = _violations;
		}

		/// <summary>
		/// The violations that caused the exception to be thrown.
		/// </summary>
		/// <value> The violations that caused the exception to be thrown. </value>
		public IEnumerable<Violation> Violations => violations;

		/// <summary>
		/// Text message describing the the violations that caused the exception to be thrown.
		/// </summary>
		/// <value> Text message describing the the violations that caused the exception to be thrown. </value>
		public override string Message => ListUtil.ToDelimitedString(violations);

		public override string ToString()
		{
			return ListUtil.ToDelimitedString(violations);
		}
	}
}
