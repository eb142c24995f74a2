#region Using

using System;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;

#endregion Using

namespace ValbeLia.IxtadorOAEScreener.Model
{
	/// <summary>
	/// Define TE OAE test interface
	/// </summary>
	public interface ITeTest : IOAEScreenerTest, IComparable
	{
		/// <summary>
		/// Target P value.
		/// </summary>
		double TargetP { get; set; }

		/// <summary>
		/// Peak value of emission.
		/// </summary>
		double TePeak { get; set; }
	}
}
