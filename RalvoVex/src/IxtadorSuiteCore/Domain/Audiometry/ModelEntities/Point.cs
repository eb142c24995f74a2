/*
 * Holds an immutable frequency and intensity pair that derived points such as PhonemePoint build
 * on. Values come either from the value constructor or from an IObjectSource read under the same
 * two monikers that Serialize writes, so those keys must stay in step for a round trip. Ordering
 * looks at frequency alone, while equality and hashing use both values.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using System;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities
{
    /// <summary>
    /// Defines a point, or object of interest, within a 2-space based on two independent variables, Frequency
    /// (X axis) and Intensity (Y axis).
    /// </summary>
    public abstract class Point : ISerializable, IComparable<Point>, IComparable
    {
        private const string FrequencyMoniker = nameof(Frequency);

        private const string IntensityMoniker = nameof(Intensity);

        private static readonly string ExceptionMessage = "Object not a " + nameof(Point);

        private readonly Hertz frequency;

        private readonly Decibel intensity;

        /// <summary>
        /// Both values pass through VerifyMandatoryArgument before they are stored.
        /// </summary>
        protected Point(Hertz frequency, Decibel intensity)
        {
            this.frequency = frequency.VerifyMandatoryArgument("frequency");
            this.intensity = intensity.VerifyMandatoryArgument("intensity");
        }

        protected Point(IObjectSource objectSource)
        {
            objectSource.VerifyMandatoryArgument("objectSource");
            objectSource.Choose(FrequencyMoniker, out frequency);
            objectSource.Choose(IntensityMoniker, out intensity);
        }

        public Hertz Frequency => frequency;

        public Decibel Intensity => intensity;

        /// <summary>
        /// Does nothing for a null serializer, and never sets serializer.Name; derived types set
        /// that after calling this, as PhonemePoint does.
        /// </summary>
        public virtual void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            serializer.WriteValue(FrequencyMoniker, frequency);
            serializer.WriteValue(IntensityMoniker, intensity);
        }

        /// <summary>
        /// A null argument sorts this point after it by returning 1, while a non-Point argument
        /// throws ArgumentException.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            var other = obj as Point;
            if (other == null)
            {
                throw new ArgumentException(ExceptionMessage);
            }

            return CompareTo(other);
        }

        /// <summary>
        /// Points at equal frequency compare as 0 even when their intensities differ and Equals
        /// returns false.
        /// </summary>
        public virtual int CompareTo(Point other)
        {
            if (other == null)
            {
                return 1;
            }

            return frequency.CompareTo(other.frequency);
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(frequency, intensity);
        }

        /// <summary>
        /// Any Point subtype with matching frequency and intensity passes here, so PhonemePoint
        /// adds its phoneme check on top.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as Point;
            if (other == null)
            {
                return false;
            }

            return frequency.Equals(other.frequency) && intensity.Equals(other.intensity);
        }
    }
}
