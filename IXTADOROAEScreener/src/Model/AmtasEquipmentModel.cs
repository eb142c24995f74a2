/*
 * Defines string-keyed enumeration types for the screener's model: a short test result, a signed
 * test status code, a test type with an integer code, and the screener kind. Each instance pairs a
 * moniker with a display text from Resources. TestStatus and TestType also carry an integer.
 * TestType can be looked up by moniker or by integer, and ConvertTo builds further DP_HF types on
 * demand for codes above the predefined ones.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorOAEScreener.Properties;

using System;
using System.Linq;

namespace ValbeLia.IxtadorOAEScreener.Model
{
	public class Result : Enumeration<Result>
	{
		#region Construction
		public Result(string moniker, string linguaFranca) : base(moniker, linguaFranca) { }
		#endregion

		#region Instances
		public static Result NoResult = new Result("NoResult", " ");
		public static Result Pass = new Result("Pass", Resources.PassShortPhrase);
		public static Result Fail = new Result("Fail", Resources.FailShortPhrase);
		public static Result Error = new Result("Error", Resources.ErrorShortPhrase);
		#endregion
	}

	public class TestStatus : Enumeration<TestStatus>
	{
		#region Construction
		public TestStatus(string moniker, string linguaFranca, int value) : base(moniker, linguaFranca)
		{
			Value = value;
		}
		#endregion

		#region Properties
		public int Value { get; set; }
		#endregion

		#region Instances
		/// <summary>
		/// Status codes run from -4 to 2. Codes below zero belong to CannotObtainingP, SealError,
		/// BadTest and Disable, Refer is 0, Pass is 1, and None is 2 with a blank display text.
		/// </summary>
		public static TestStatus CannotObtainingP = new TestStatus("CannotObtainingP", Resources.CannotObtainingP, -4);
		public static TestStatus SealError = new TestStatus("SealError", Resources.SealError, -3);
		public static TestStatus BadTest = new TestStatus("BadTest", Resources.BadTest, -2);
		public static TestStatus Disable = new TestStatus("Disable", Resources.Disable, -1);
		public static TestStatus Refer = new TestStatus("Refer", Resources.Refer, 0);
		public static TestStatus Pass = new TestStatus("Pass", Resources.Pass, 1);
		public static TestStatus None = new TestStatus("None", " ", 2);
		#endregion
	}

	public class TestType : Enumeration<TestType>
	{
		#region Construction
		public TestType(string moniker, string linguaFranca, int value) : base(moniker, linguaFranca)
		{
			IntValue = value;
			// Value holds the integer as text, e.g. 3 becomes "3". IsTE compares this text, so any
			// TestType built with code -1 counts as TE, not only the TE instance.
			Value = string.Format("{0}", value);
		}
		#endregion

		#region Properties
		public int IntValue { get; set; }

		public string Value { get; private set; }

		public bool IsTE { get { return Value == TE.Value; } }
		#endregion

		#region Public
		public static TestType Convert(string moniker)
		{
			// Returns null when no instance in Values has the given moniker.
			return Values.FirstOrDefault<TestType>((x) => x.Moniker == moniker);
		}

		public static TestType ConvertTo(int value)
		{
			if (value == TE.IntValue) return TE;
			if (value == DP.IntValue) return DP;
			if (value == DP_HF1.IntValue) return DP_HF1;
			if (value == DP_HF2.IntValue) return DP_HF2;
			if (value == DP_HF3.IntValue) return DP_HF3;
			if (value == DP_HF4.IntValue) return DP_HF4;

			// e.g. 6 -> DP-HF5, 7 -> DP-HF6, 8 -> DP-HF7, etc.
			int dpHfValue = value - 1;
			// This handles codes not matched above. Codes of 1 or less have dpHfValue <= 0 and
			// fall back to TE, e.g. 0 or -7. Codes from 6 up get a new instance, e.g. 9 gives
			// moniker DP_HF8 with display text DphfPhrase followed by 8.
			if(dpHfValue <= 0) return TE;

			// A new TestType is built on each call, so two calls with the same code return
			// distinct objects with equal Moniker and IntValue.
			return new TestType(string.Format("DP_HF{0}", dpHfValue), string.Format("{0}{1}", Resources.DphfPhrase, dpHfValue), value);
		}
		#endregion

		#region Instances
		/// <summary>
		/// TE uses code -1, outside the 1..5 run of DP and DP_HF1..DP_HF4 that ConvertTo extends
		/// upward.
		/// </summary>
		public static TestType TE = new TestType("TE", Resources.TePhrase, -1);
		public static TestType DP = new TestType("DP", Resources.DpPhrase, 1);
		public static TestType DP_HF1 = new TestType("DP_HF1", Resources.Dphf1Phrase, 2);
		public static TestType DP_HF2 = new TestType("DP_HF2", Resources.Dphf2Phrase, 3);
		public static TestType DP_HF3 = new TestType("DP_HF3", Resources.Dphf3Phrase, 4);
		public static TestType DP_HF4 = new TestType("DP_HF4", Resources.Dphf4Phrase, 5);
		#endregion
	}

	public class OAEScreenerType : Enumeration<OAEScreenerType>
	{
		#region Construction
		public OAEScreenerType(string moniker, string linguaFranca) : base(moniker, linguaFranca) { }
		#endregion

		#region Instances
		public static OAEScreenerType Corti = new OAEScreenerType("Corti", Resources.Corti);
		#endregion
	}
}
