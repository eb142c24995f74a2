#region Using

using System;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Domain.ModelProperties;

#endregion Using

namespace ValbeLia.IxtadorOAEScreener.Model
{
	/// <summary>
	/// Defines the model entity for an TestData.
	/// </summary>
	public interface ITestData : ISerializable, IDisposable
	{
		#region Public Properties

		/// <summary>
		/// Get or set test data's frequency label.
		/// </summary>
		string FrequencyLabel { get; set; }

		/// <summary>
		/// Get or set test data's emission value.
		/// </summary>
		double Emission { get; set; }

		/// <summary>
		/// Get or set noise floor value for test data.
		/// </summary>
		double NF { get; set; }

		/// <summary>
		/// Get or set average value of PASSED repetition.
		/// </summary>
		double NumberOfBlockAcceptedPercent { get; set; }

		/// <summary>
		/// Get or set SNR value of test data.
		/// </summary>
		double SNR { get; set; }

		/// <summary>
		/// Gets or set result.
		/// </summary>
		/// <value>The result.</value>
		Result Result { get; set; }

		/// <summary>
		/// Get test data's L1 value.
		/// </summary>
		int L1 { get; }

		/// <summary>
		/// Get test data's L2.
		/// </summary>
		int L2 { get; }

		#endregion Public Properties
	}
}
