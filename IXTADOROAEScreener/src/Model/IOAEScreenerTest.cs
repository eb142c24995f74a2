#region Using

using System;
using System.Collections.Generic;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;

#endregion Using

namespace ValbeLia.IxtadorOAEScreener.Model
{
	/// <summary>
	/// Defines the model entity for an OAEScreenerTest.
	/// </summary>
	public interface IOAEScreenerTest : IComparable
	{
		#region Public Properties

		/// <summary>
		/// Returns the Id of the OAEScreenerTest.
		/// </summary>
		uint Id { get; set; }

		/// <summary>
		/// Returns the creation date of the OAEScreenerTest.
		/// </summary>
		System.DateTime CreationDate { get; set; }

		/// <summary>
		/// Get test's type string, DPOAE or TEOAE
		/// </summary>
		String TestType { get; }

		/// <summary>
		/// Get or Set test's Number of Frequencies which include in test.
		/// </summary>
		uint NumberFrequencies { get; set; }

		/// <summary>
		/// Get test's Frequency Labels in collection(<see cref="IEnumerable&lt;T&gt;"/>) format.
		/// </summary>
		IEnumerable<FrequencyLabel> FrequencyLabels { get; }

		/// <summary>
		/// Gets or sets record version
		/// </summary>
		uint RecordVersion { get; set; }

		/// <summary>
		/// Gets or sets the protocol.
		/// </summary>
		/// <value>The protocol.</value>
		string Protocol { get; set; }

		/// <summary>
		/// Gets the ear of the test.
		/// </summary>
		Ear Ear { get; }

		/// <summary>
		/// Get or Set average value of test's Test duration.
		/// </summary>
		uint TAvg { get; set; }

		/// <summary>
		/// Get or Set test's pass SNR value.
		/// </summary>
		double PassSNR { get; set; }

		/// <summary>
		/// Gets or sets the min pass value.
		/// </summary>
		int MinPassValue { get; set; }

		/// <summary>
		/// Get or Set test's pass frequencies value.
		/// </summary>
		uint PassFrequencies { get; set; }

		/// <summary>
		/// Get or Set overall test's test status.
		/// </summary>
		TestStatus TestStatus { get; set; }

		/// <summary>
		/// Gets or Sets boolean value of patient is unnamed or not.
		/// </summary>
		bool IsUnnamed { get; set; }

		/// <summary>
		/// Get or Set id-1 of test's patients.
		/// </summary>
		String PatientIdentifier1 { get; set; }

		/// <summary>
		/// Get or Set id-2 of test's patients.
		/// </summary>
		String PatientIdentifier2 { get; set; }

		/// <summary>
		/// Get or Set test's instrument s/n
		/// </summary>
		String InstrumentSerialNo { get; set; }

		/// <summary>
		/// Get or Set test's sensor case's s/n
		/// </summary>
		String ProbeSerial { get; set; }

		/// <summary>
		/// Get collection(<see cref="IEnumerable&lt;ITestData&gt;"/>) format DPOAE or TEOAE test data.
		/// </summary>
		IEnumerable<ITestData> TestDataList { get; set; }

		#endregion Public Properties

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		string ToString();

		bool Marked { get; set; }

		/// <summary>
		/// Get or Set boolean value of whether data value as normal reference can by shown.
		/// </summary>
		bool ShowNormData { get; set; }

		#region Public Methods

		/// <summary>
		/// Add test data for test
		/// </summary>
		/// <param name="data">Instance of <see cref="ITestData"/></param>
		void AddTestData(ITestData data);

		/// <summary>
		/// Add frequencyLabel into this test.
		/// </summary>
		/// <param name="label">value of frequency label to add.</param>
		void AddFrequencyLabel(String label);

		#endregion Public Methods
	}
}
