#region Using

using System;

#endregion Using

namespace ValbeLia.IxtadorOAEScreener.Model
{
	/// <summary>
	/// Define DP OAE test interface.
	/// </summary>
	public interface IDpTest : IOAEScreenerTest, IComparable
	{
		/// <summary>
		/// Frequency percentage of f1 in target stimuli.
		/// </summary>
		double TargetP1 { get; set; }

		/// <summary>
		/// Frequency percentage of f2.
		/// </summary>
		double TargetP2 { get; set; }
	}
}
