/*
 * Wraps a frequency label string such as "2.0" or "12". It can be built directly or read from an
 * object source, is written back under the FrequencyLabel moniker, and is ordered by its numeric
 * value.
 */
using System;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Properties;

namespace ValbeLia.IxtadorOAEScreener.Model
{
	[Serializable]
	public class FrequencyLabel : ISerializable, IComparable<FrequencyLabel>
	{
		#region Construction
		public FrequencyLabel(string label)
		{
			this.label = label;
		}

		public FrequencyLabel(IObjectSource objectSource)
		{
			ArgumentUtil.VerifyMandatoryArgument<IObjectSource>(objectSource, "objectSource");
			// If the source yields null for the Label entry, the label becomes an empty string
			// instead.
			objectSource.Choose(LabelMoniker, out label);
			if (label == null)
				label = string.Empty;
		}

		public const string Moniker = "FrequencyLabel";
		public const string LabelMoniker = "Label";
		#endregion

		#region Public

		#region Properties
		public string Label { get { return label; } set { label = value; } }
		/// <summary>
		/// This is parsed with double.Parse on every read, so a non-numeric or empty label throws
		/// here and in CompareTo.
		/// </summary>
		public double Value { get { return double.Parse(Label); } }
		public static readonly int MidLabelsCount = 6;
		#endregion

		#endregion
		#region ISerializable
		public void Serialize(ISerializer serializer)
		{
			serializer.Name = Moniker;
			serializer.WriteValue<string>(LabelMoniker, Label);
		}
		#endregion
		#region IComparable<FrequencyLabel>
		public int CompareTo(FrequencyLabel other)
		{
			// Orders numerically, so "9.0" sorts before "10", although as text it would follow it.
			if (Value < other.Value)
				return -1;

			return Value > other.Value ? 1 : 0;
		}
		#endregion

		#region Implementation
		string label;
		#endregion
	}
}
