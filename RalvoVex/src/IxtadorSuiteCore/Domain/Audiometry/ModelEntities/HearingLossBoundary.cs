using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities
{
    /// <summary>
    ///     <para>
    ///         Defines acceptable maximum config threshold levels for normal hearing with respect to each frequency.
    ///     </para>
    /// </summary>
    public class HearingLossBoundary : IHearingLossBoundary, ISerializable, IComparable<HearingLossBoundary>, IComparable
    {
        /// <summary>
        ///     <value>
        ///         The name used to serialize instances of this type.
        ///     </value>
        /// </summary>
        public const string Moniker = nameof(HearingLossBoundary);

        private static readonly string ExceptionMessage = "Object not a " + typeof (HearingLossBoundary).Name;

        /// <summary>
        /// Keys follow the property names, so renaming Category or Maximum changes what is written
        /// and what the object-source constructor reads.
        /// </summary>
        private const string CategoryMoniker = nameof(Category);

        private const string MaximumMoniker = nameof(Maximum);

        private readonly HearingLossDegree category;

        private readonly Decibel maximum;

        public HearingLossBoundary(HearingLossDegree category, Decibel maximum)
        {
            this.category = category.VerifyMandatoryArgument(nameof(category));
            this.maximum = maximum.VerifyMandatoryArgument(nameof(maximum));
        }

        public HearingLossBoundary(IObjectSource objectSource)
        {
            objectSource.VerifyMandatoryArgument(nameof(objectSource));
            objectSource.Choose<HearingLossDegree>(CategoryMoniker, out category);
            objectSource.Choose(MaximumMoniker, out maximum);
        }

        /// <summary>
        ///     <value>
        ///         Semantic description used to identify the range of hearing loss exhibited by a patient
        ///         when there are thresholds above the hearing loss boundary.
        ///     </value>
        /// </summary>
        public HearingLossDegree Category => category;

        /// <summary>
        ///     <value>
        ///         Cut off config threshold level for this category.
        ///     </value>
        /// </summary>
        public Decibel Maximum => maximum;

        /// <summary>
        ///     <value>
        ///         Comparer used to determine equivalency based on <see cref="Category" />.
        ///     </value>
        /// </summary>
        public static IEqualityComparer<IHearingLossBoundary> CategoryComparer => new CategoryComparerImpl();
        
        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            serializer.WriteValue(CategoryMoniker, category);
            serializer.WriteValue(MaximumMoniker, maximum);

            // Names the written entry with Moniker, the type name.
            serializer.Name = Moniker;
        }

        /// <summary>
        /// Sorts by category alone, in the order HearingLossDegree defines; Maximum plays no part,
        /// and a null other sorts first.
        /// </summary>
        public int CompareTo(HearingLossBoundary other)
        {
            if (other == null)
            {
                return 1;
            }

            return category.CompareTo(other.category);
        }

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            var other = obj as HearingLossBoundary;
            if (other == null)
            {
                throw new ArgumentException(ExceptionMessage);
            }

            return CompareTo(other);
        }

        /// <summary>
        /// Equals and GetHashCode are not overridden on the boundary itself, so matching by
        /// category needs this comparer, handed out fresh on each read of CategoryComparer.
        /// </summary>
        private class CategoryComparerImpl : IEqualityComparer<IHearingLossBoundary>
        {
            /// <summary>
            /// Categories match only when both boundaries hold the very same HearingLossDegree
            /// instance; any null argument, even two, gives false.
            /// </summary>
            public bool Equals(IHearingLossBoundary x, IHearingLossBoundary y)
            {
                if (x == null || y == null)
                {
                    return false;
                }

                // Matching HearingLossDegree categories is sufficient for equality
                return ReferenceEquals(x.Category, y.Category);
            }

            public int GetHashCode(IHearingLossBoundary hearingLossBoundary)
            {
                if (hearingLossBoundary == null)
                {
                    return 0;
                }
                var category = hearingLossBoundary.Category;
                // Hashing the category agrees with matching by instance, since one instance always
                // yields one hash; a missing category hashes to 0.
                return category?.GetHashCode() ?? 0;
            }
        }
    }
}
