/*
 * Represents a frequency as an immutable double whose hash code is computed once at construction.
 * It gives value equality, ordering, a culture-invariant ToString and formatted output with or
 * without the Hz suffix. It also makes a round trip through ISerializer and IObjectSource under
 * the key "Value".
 */
#region Using Directives

using System;
using System.Globalization;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

using Resources = ValbeLia.IxtadorCore.Properties.Resources;

#endregion

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public sealed class Hertz : IEquatable<Hertz>, IComparable<Hertz>, IComparable, ISerializable
    {
        public const string Moniker = "Hertz";
        public const double MaxHertz = 12000;
        public const double MinHertz = 125;
        private const string ValueMoniker = "Value";
        private const string FormatTemplate = "0";
        private readonly double value;
        private readonly int hashCode;

        public Hertz(double value)
        {
            this.value = value;
            this.hashCode = ObjectUtil.CalculateHashCode(value);
        }

        /// <summary>
        /// Rebuilds an instance from serialized data by reading the "Value" entry that Serialize
        /// writes; the readonly field can be filled through out here because this is a constructor.
        /// </summary>
        public Hertz(IObjectSource objectSource)
        {
            ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");
            objectSource.Choose(ValueMoniker, out this.value);
            this.hashCode = ObjectUtil.CalculateHashCode(this.value);
        }

        /// <summary>
        /// A null object sorts before any Hertz, so the result is 1; any other non-Hertz type
        /// throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            var other = obj as Hertz;
            if (other == null)
            {
                throw new ArgumentException("Object not a Hertz.");
            }

            return this.CompareTo(other);
        }

        public int CompareTo(Hertz other) => this.value.CompareTo(other.value);

        /// <summary>
        /// Requires the exact runtime type, then compares the stored doubles.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            return this.EqualsImpl((Hertz)obj);
        }

        public bool Equals(Hertz other) => this.EqualsImpl(other);

        private bool EqualsImpl(Hertz other) => other != null && (ReferenceEquals(this, other) || other.value == this.value);

        public override string ToString() => this.value.ToString(CultureInfo.InvariantCulture);

        public override int GetHashCode() => this.hashCode;

        /// <summary>
        /// A null serializer is silently skipped; otherwise the value is written under "Value" and
        /// the record is named "Hertz".
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            serializer.WriteValue(ValueMoniker, this.value);
            serializer.Name = Moniker;
        }

        public static implicit operator double(Hertz toConvert) => toConvert.value;

        /// <summary>
        /// Returns null instead of throwing when the text does not parse with the current culture,
        /// so "abc" or an empty string gives null and "1000" gives Hertz(1000).
        /// </summary>
        public static Hertz Convert(string value)
        {
            if (!double.TryParse(value, out var doubleValue))
            {
                return null;
            }

            return !string.IsNullOrEmpty(value) ? new Hertz(doubleValue) : null;
        }

        public static string Convert(Hertz value) => FormatUnadorned(value);

        public static string Format(Hertz hertz) => hertz == null ? string.Empty : StringUtil.Join(((double)hertz).Format(FormatTemplate), Resources.Hz);

        public static string FormatUnadorned(Hertz hertz) => hertz == null ? string.Empty : ((double)hertz).Format(FormatTemplate);
    }
}
