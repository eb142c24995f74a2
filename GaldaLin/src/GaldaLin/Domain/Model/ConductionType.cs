/*
 * Defines four conduction values that also sort by a private rank that does not follow declaration
 * order: Bone 0, Air 1, SoundField 2, Forehead 3. Air is the default.
 */
using System;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class ConductionType : Enumeration<ConductionType>, IComparable<ConductionType>, IComparable
    {
        #region Public Properties

        public static readonly ConductionType Air;

        public static readonly ConductionType Bone;

        public static readonly ConductionType SoundField;

        public static readonly ConductionType Forehead;

        private readonly int rank;
        #endregion

        #region Constructors

        static ConductionType()
        {
            Air = new ConductionType("Air", 1);
            Bone = new ConductionType("Bone", 0);
            SoundField = new ConductionType("SoundField", 2);
            Forehead = new ConductionType("Forehead", 3);

            DefaultValue = Air;
        }

        private ConductionType(string moniker, int rank)
            : base(moniker)
        {
            this.rank = rank;
        }

        #endregion

        public int CompareTo(object obj)
        {
            var other = obj as ConductionType;
            // A null argument, or one that is not a ConductionType, compares as 1, so the current
            // instance sorts after it.
            return ReferenceEquals(other, null) ? 1 : CompareTo(other);
        }

        public int CompareTo(ConductionType other)
        {
            // The sign of the rank difference sets the order: Bone against Forehead gives 0 - 3 =
            // -3, so Bone sorts first; other must not be null.
            return rank - other.rank;
        }
    }
}
