/*
 * Defines the screener's test protocols as enumeration instances, each with a moniker, a raw text
 * form such as "DP 1.5-6.0", and a localized display text. The static constructor creates every
 * instance, then the ordered protocol list, then the map from raw text to frequency labels. Get
 * finds a protocol by raw text and GetValueByMoniker finds one by moniker. Six base protocols
 * point to a modified variant by moniker. The raw text is also what IsTeProtocol inspects and what
 * keys ProtocolFrequencyLabelsMapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Properties;

namespace ValbeLia.IxtadorOAEScreener
{
	public class Protocol : Enumeration<Protocol>
	{
		/// <summary>
		/// The instances must be created before ProtocolTuples because the tuples read them.
		/// Building the tuples first would hit null references on the Moniker reads.
		/// </summary>
		static Protocol()
		{
			DP2s = new Protocol("DP2s", "DP 2s", Resources.DP2s);
			DP4s = new Protocol("DP4s", "DP 4s", Resources.DP4s);
			TE32s = new Protocol("TE32s", "TE 32s", Resources.TE32s);
			TE64s = new Protocol("TE64s", "TE 64s", Resources.TE64s);
			// A base protocol with a modified variant stores that variant's moniker, e.g. DP15_60
			// stores "DP15_60_Modified". The variant's raw text, "DP*1.5-6.0", has an asterisk
			// where the base has a space.
			DP15_60 = new Protocol("DP15_60", "DP 1.5-6.0", Resources.DP15_60) { ModifiedMoniker = "DP15_60_Modified" };
			DP15_12 = new Protocol("DP15_12", "DP 1.5-12", Resources.DP15_12) { ModifiedMoniker = "DP15_12_Modified" };
			DP16_80 = new Protocol("DP16_80", "DP 1.6-8.0", Resources.DP16_80) { ModifiedMoniker = "DP16_80_Modified" };
			DP20_50 = new Protocol("DP20_50", "DP 2.0-5.0", Resources.DP20_50) { ModifiedMoniker = "DP20_50_Modified" };
			DP15_60_Modified = new Protocol("DP15_60_Modified", "DP*1.5-6.0", Resources.DP15_60_Modified);
			DP15_12_Modified = new Protocol("DP15_12_Modified", "DP*1.5-12", Resources.DP15_12_Modified);
			DP16_80_Modified = new Protocol("DP16_80_Modified", "DP*1.6-8.0", Resources.DP16_80_Modified);
			DP20_50_Modified = new Protocol("DP20_50_Modified", "DP*2.0-5.0", Resources.DP20_50_Modified);
			TE07_40 = new Protocol("TE07_40", "TE 0.7-4.0", Resources.TE07_40) { ModifiedMoniker = "TE07_40_Modified" };
			TE15_40 = new Protocol("TE15_40", "TE 1.5-4.0", Resources.TE15_40) { ModifiedMoniker = "TE15_40_Modified" };
			TE07_40_Modified = new Protocol("TE07_40_Modified", "TE*0.7-4.0", Resources.TE07_40_Modified);
			TE15_40_Modified = new Protocol("TE15_40_Modified", "TE*1.5-4.0", Resources.TE15_40_Modified);
			// Any has no modified moniker, no entry in ProtocolTuples and no label list in the
			// mapper.
			Any = new Protocol("Any", "Any", Resources.Any);

			// Lists the ten base protocols, DP before TE, each paired with its own moniker.
			// Modified variants and Any are left out.
			ProtocolTuples = new List<Tuple<Protocol, string>>(
				new Tuple<Protocol, string>[]
				{
					new Tuple<Protocol, string>(DP4s, DP4s.Moniker),
					new Tuple<Protocol, string>(DP2s, DP2s.Moniker),
					new Tuple<Protocol, string>(DP20_50, DP20_50.Moniker),
					new Tuple<Protocol, string>(DP15_60, DP15_60.Moniker),
					new Tuple<Protocol, string>(DP16_80, DP16_80.Moniker),
					new Tuple<Protocol, string>(DP15_12, DP15_12.Moniker),
					new Tuple<Protocol, string>(TE64s, TE64s.Moniker),
					new Tuple<Protocol, string>(TE32s, TE32s.Moniker),
					new Tuple<Protocol, string>(TE15_40, TE15_40.Moniker),
					new Tuple<Protocol, string>(TE07_40, TE07_40.Moniker)
				}
			);

			#region ProtocolFrequencyLabelsMapper
			{
				// The map is keyed by raw text, not moniker, so lookups must use RawData, e.g.
				// DP16_80 maps through "DP 1.6-8.0" to twelve labels from 1.6 to 8.0. Each
				// modified variant repeats its base protocol's list.
				List<Tuple<string, List<string>>> tuples = new List<Tuple<string, List<string>>>
				{
					new Tuple<string, List<string>>("DP 2s", new List<string> { Label20, Label30, Label40, Label50 }),
					new Tuple<string, List<string>>("DP 4s", new List<string> { Label20, Label30, Label40, Label50 }),
					new Tuple<string, List<string>>("DP 1.5-6.0", new List<string> { Label15, Label20, Label30, Label40, Label50, Label60 }),
					new Tuple<string, List<string>>("DP 1.5-12", new List<string> { Label15, Label20, Label30, Label40, Label50, Label60, Label70, Label80, Label90, Label10, Label11, Label12 }),
					new Tuple<string, List<string>>("DP 1.6-8.0", new List<string> { Label16, Label20, Label25, Label32, Label36, Label40, Label45, Label50, Label56, Label63, Label71, Label80 }),
					new Tuple<string, List<string>>("DP 2.0-5.0", new List<string> { Label20, Label30, Label40, Label50 }),
					new Tuple<string, List<string>>("DP*1.5-6.0", new List<string> { Label15, Label20, Label30, Label40, Label50, Label60 }),
					new Tuple<string, List<string>>("DP*1.5-12", new List<string> { Label15, Label20, Label30, Label40, Label50, Label60, Label70, Label80, Label90, Label10, Label11, Label12  }),
					new Tuple<string, List<string>>("DP*1.6-8.0", new List<string> { Label16, Label20, Label25, Label32, Label36, Label40, Label45, Label50, Label56, Label63, Label71, Label80 }),
					new Tuple<string, List<string>>("DP*2.0-5.0", new List<string> { Label20, Label30, Label40, Label50 }),

					new Tuple<string, List<string>>("TE 32s", new List<string> { Label20, Label30, Label40, Label50 }),
					new Tuple<string, List<string>>("TE 64s", new List<string> { Label15, Label20, Label25, Label30, Label35, Label40 }),
					new Tuple<string, List<string>>("TE 0.7-4.0", new List<string> { Label07, Label1, Label14, Label20, Label28, Label40 }),
					new Tuple<string, List<string>>("TE 1.5-4.0", new List<string> { Label15, Label20, Label25, Label30, Label40 }),
					new Tuple<string, List<string>>("TE*0.7-4.0", new List<string> { Label07, Label1, Label14, Label20, Label28, Label40 }),
					new Tuple<string, List<string>>("TE*1.5-4.0", new List<string> { Label15, Label20, Label25, Label30, Label40 })
				};

				ProtocolFrequencyLabelsMapper = new Mapper<string, List<string>>(tuples) { CanDispose = false };
			}
			#endregion
		}

		public Protocol(string moniker, string rawData, string linguaFranca) : base(moniker, linguaFranca)
		{
			RawData = rawData;
		}

		public string RawData { get; private set; }
		/// <summary>
		/// True for any raw text starting with "TE", including the modified "TE*0.7-4.0". False for
		/// DP protocols and for "Any".
		/// </summary>
		public bool IsTeProtocol { get { return RawData.StartsWith(TeString); } }
		/// <summary>
		/// True for exactly six protocols: DP15_60, DP15_12, DP16_80, DP20_50, TE07_40 and TE15_40.
		/// </summary>
		public bool HasModifiedVersion { get { return !string.IsNullOrEmpty(ModifiedMoniker); } }
		/// <summary>
		/// Resolve it with GetValueByMoniker. Get matches raw text, so Get("DP15_60_Modified")
		/// finds nothing and returns null.
		/// </summary>
		public string ModifiedMoniker { get; set; } // This is a moniker, NOT a key - !!!

		public static Protocol Get(string rawData)
		{
			// Returns the first protocol whose raw text equals the argument exactly, or null. For
			// example, "TE 64s" gives TE64s, but "TE64s" gives null.
			return Protocol.Values.FirstOrDefault<Protocol>(p => p.RawData == rawData);
		}

		public static Protocol GetValueByMoniker(string moniker)
		{
			// Requires an exact moniker match and returns null otherwise. This is the form stored
			// in ModifiedMoniker and in the second item of each ProtocolTuples entry.
			return Protocol.Values.FirstOrDefault<Protocol>(p => p.Moniker == moniker);
		}

		const string TeString = "TE";

		public static Protocol DP2s;
		public static Protocol DP4s;
		public static Protocol TE32s;
		public static Protocol TE64s;
		public static Protocol DP15_60;
		public static Protocol DP15_12;
		public static Protocol DP16_80;
		public static Protocol DP20_50;
		
		public static Protocol DP15_60_Modified;
		public static Protocol DP15_12_Modified;
		public static Protocol DP16_80_Modified;
		public static Protocol DP20_50_Modified;
		
		public static Protocol TE07_40;
		public static Protocol TE15_40;

		public static Protocol TE07_40_Modified;
		public static Protocol TE15_40_Modified;

		public static Protocol Any;

		/// <summary>
		/// Each tuple holds a protocol and its moniker, in the order the static constructor sets.
		/// </summary>
		public static List<Tuple<Protocol, string>> ProtocolTuples;

		#region Frequency Labels Data

		/// <summary>
		/// These labels are compile-time constants, so the mapper lists can use them while the
		/// static constructor runs.
		/// </summary>
		const string Label07 = "0.7";
		const string Label1 = "1.0";
		const string Label14 = "1.4";
		const string Label15 = "1.5";
		const string Label16 = "1.6";
		const string Label20 = "2.0";
		const string Label25 = "2.5";
		const string Label28 = "2.8";
		const string Label30 = "3.0";
		const string Label32 = "3.2";
		const string Label35 = "3.5";
		const string Label36 = "3.6";
		const string Label40 = "4.0";
		const string Label45 = "4.5";
		const string Label50 = "5.0";
		const string Label56 = "5.6";
		const string Label60 = "6.0";
		const string Label63 = "6.3";
		const string Label70 = "7.0";
		const string Label71 = "7.1";
		const string Label80 = "8.0";
		const string Label90 = "9.0";
		/// <summary>
		/// Labels from 10 up have no decimal part, so as text "10" sorts before "2.0".
		/// FrequencyLabel.CompareTo orders them by parsed value instead.
		/// </summary>
		const string Label10 = "10";
		const string Label11 = "11";
		const string Label12 = "12";

		/// <summary>
		/// Filled once by the static constructor. Protocols without an entry, such as Any, have no
		/// label list here.
		/// </summary>
		public static Mapper<string, List<string>> ProtocolFrequencyLabelsMapper;
		#endregion
	}
}
