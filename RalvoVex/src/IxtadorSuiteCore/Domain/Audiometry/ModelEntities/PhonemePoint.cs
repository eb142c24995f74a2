using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities
{
    /// <summary>
    ///     <para>
    ///         Defines the properties of a speech recognition measurement of a single phoneme.
    ///     </para>
    /// </summary>
    public class PhonemePoint : Point, IPhonemePoint
    {
        /// <summary>
        ///     <value>
        ///         The name used to serialize instances of this type.
        ///     </value>
        /// </summary>
        public const string Moniker = nameof(PhonemePoint);

        /// <summary>
        /// Key follows the property name; renaming Phoneme changes what is written and read.
        /// </summary>
        private const string PhonemeMoniker = nameof(Phoneme);

        private readonly string phoneme;
        /// <summary>
        ///     <para>
        ///         Creates an instance of a <see cref="PhonemePoint" />.
        ///     </para>
        /// </summary>
        /// <param name="frequency">
        ///     Speaker output frequency
        /// </param>
        /// <param name="intensity">
        ///     Speaker output level in hearing level (HL)
        /// </param>
        /// <param name="phoneme">
        ///     Speech stimulus value provided to the speaker.
        /// </param>
        public PhonemePoint(Hertz frequency, Decibel intensity, string phoneme = null): base(frequency, intensity)
        {
            // Stored as empty rather than null so Equals and GetHashCode can use phoneme without a
            // null check.
            this.phoneme = phoneme ?? string.Empty;
        }

        public PhonemePoint(IObjectSource objectSource)
            : base(objectSource)

        {
            objectSource.Choose(PhonemeMoniker, out phoneme);
            // Same rule for read data: a null value becomes empty.
            phoneme = phoneme ?? string.Empty;
        }

        /// <summary>
        ///     <value>
        ///         Speech stimulus value provided to the speaker e.g. "th", "sh", etc.
        ///     </value>
        /// </summary>
        public string Phoneme => phoneme;

        /// <summary>
        ///     <value>
        ///         <see cref="IEqualityComparer{T}" /> which determines equality based on comparison of
        ///         all properties except <see cref="Phoneme" />.
        ///     </value>
        /// </summary>
        public static IEqualityComparer<IPhonemePoint> FrequencyIntensityEqualityComparer => new FrequencyIntensityEqualityComparerImpl();

        /// <summary>
        ///     <value>
        ///         Comparer that sorts based on the values of <see cref="IPoint.Frequency"/>, then
        ///         <see cref="IPoint.Intensity"/>.
        ///     </value>
        /// </summary>
        public static IComparer<IPhonemePoint> FrequencyIntensityComparer => new FrequencyIntensityComparerImpl();

        /// <summary>
        ///     <inheritdoc cref="Point.Serialize" />
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            // Base writes frequency and intensity first; the phoneme follows, then the entry is
            // named.
            base.Serialize(serializer);

            serializer.WriteValue(PhonemeMoniker, phoneme);
            serializer.Name = Moniker;
        }

        /// <summary>
        ///     <inheritdoc cref="Point.GetHashCode" />
        /// </summary>
        public override int GetHashCode()
        {
            // Folds the phoneme into the base hash, matching Equals, which also compares it.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), phoneme);
        }

        /// <summary>
        ///     <inheritdoc cref="Point.Equals" />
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

            // Only a PhonemePoint, or a subclass of it, can be equal.
            var other = obj as PhonemePoint;
            if (other == null)
            {
                return false;
            }

            // String.Equals here is ordinal and case-sensitive, so "Sh" and "sh" differ.
            return base.Equals(other) && phoneme.Equals(other.phoneme);
        }

        /// <summary>
        /// Ignores the phoneme: 1000 Hz at 40 dB with "sh" and with "th" are equal here though
        /// Equals separates them.
        /// </summary>
        private class FrequencyIntensityEqualityComparerImpl : IEqualityComparer<IPhonemePoint>
        {
            public bool Equals(IPhonemePoint x, IPhonemePoint y)
            {
                // Any null argument, even two, gives false.
                if (x == null || y == null)
                {
                    return false;
                }

                return x.Frequency.Equals(y.Frequency) && Equals(x.Intensity, y.Intensity);
            }

            public int GetHashCode(IPhonemePoint phoneme)
            {
                return ObjectUtil.CalculateHashCode(phoneme.Frequency, phoneme.Intensity);
            }
        }

        /// <summary>
        /// Unlike Point.CompareTo, breaks frequency ties on intensity; nulls sort first. For
        /// example 500 Hz at 60 dB precedes 1000 Hz at 20 dB, which precedes 1000 Hz at 40 dB.
        /// </summary>
        private class FrequencyIntensityComparerImpl : IComparer<IPhonemePoint>
        {
            public int Compare(IPhonemePoint x, IPhonemePoint y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                var result = x.Frequency.CompareTo(y.Frequency);
                if (result == 0)
                {
                    result = x.Intensity.CompareTo(y.Intensity);
                }
                return result;
            }
        }
    }
}
