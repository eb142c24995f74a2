/*
 * Base for smart enumerations: each instance a subclass creates, normally in its static fields,
 * adds itself to a list kept per closed TEnumeration type and takes its 1-based position in that
 * list as its ordinal. Values and DefaultValue force the subclass's static constructor to run when
 * the list is still empty, so the instances exist before they are looked up, and Convert searches
 * Values. Ordering follows creation order, equality is by reference, and the hash comes from the
 * moniker.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// http://www.codeproject.com/Articles/14861/Introduction-to-Smart-Enumerations-in-C
    /// </summary>
    /// <typeparam name="TEnumeration"></typeparam>
    public abstract class Enumeration<TEnumeration> : IMoniker, IComparable<Enumeration<TEnumeration>>, IComparable where TEnumeration : Enumeration<TEnumeration>
    {
        #region Enumeration Class Values

        /// <summary>
        /// Static fields of a generic class exist once per TEnumeration, so each enumeration type
        /// keeps its own list and default.
        /// </summary>
        private static readonly List<TEnumeration> Enumerations = new List<TEnumeration>();
        private static TEnumeration TheDefaultValue;
        private static readonly String ExceptionMessage = "Object not a " + typeof(Enumeration<TEnumeration>).Name;

        #endregion

        // PROPERTIES & FIELDS /////////////////////////////////////////////////
        #region Properties & Fields

        private readonly String linguaFranca;
        private string moniker;
        private readonly int ordinal;
        #endregion

        // CREATION & DESTRUCTION //////////////////////////////////////////////
        #region Creation & Destruction

        protected Enumeration(string moniker) : this(moniker, null) { }

        protected Enumeration(string moniker, String phrase)
        {
            this.moniker = ArgumentUtil.VerifyMandatoryArgument(moniker, nameof(moniker));
            linguaFranca = phrase;
            Enumerations.Add((TEnumeration)this);
            // The count is read after adding, so the first instance gets ordinal 1, the second 2,
            // and so on.
            ordinal = Enumerations.Count;
        }

        #endregion Creation & Destruction


        public virtual IEnumerable<TEnumeration> EnumerationValues => Values;

        public static IEnumerable<TEnumeration> Values
        {
            get
            {
                if (Enumerations.Count == 0) LoadClass();
                return Enumerations;
            }
        }

        public static TEnumeration DefaultValue
        {
            get
            {
                if (Enumerations.Count <= 0) LoadClass();
                return TheDefaultValue;
            }
            protected set
            {
                TheDefaultValue = value;
            }
        }

        // Ensure that type-initializer is run so the static fields get initialized.
        private static void LoadClass()
        {
            // Reading a field would not do when the first one is a constant (TemplateType).
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TEnumeration).TypeHandle);
        }

        #region Publics

        public String Key => moniker;

        public string Moniker { get { return moniker; } set { SetMoniker(value); } }

        public String LinguaFranca => linguaFranca;

        protected void SetMoniker(string monikerValue)
        {
            // Only a value equal to one of the listed strings replaces the moniker; any other
            // value is ignored and the current moniker stays.
            if (ObjectUtil.EqualsOneOf(monikerValue, "SRT", "SDT", "WRS", "SRS", "SRSA", "WRSM", "WRSS", "UCL", "MCL", "Words", "Numbers", "Sentences"))
                moniker = monikerValue;
        }
        #endregion Publics

        #region Overrides
        /// <summary>
        /// Equals is by reference while the hash uses the moniker, so equal objects always share a
        /// hash code.
        /// </summary>
        public override int GetHashCode() { return moniker.GetHashCode(); }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            if (obj is Enumeration<TEnumeration> otherEnumeration) return CompareTo(otherEnumeration);

            throw new ArgumentException(ExceptionMessage);
        }

        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }

        public int CompareTo(Enumeration<TEnumeration> other)
        {
            if (other == null) return 1;
            // Example: ordinals 3 and 1 give 2, so this value sorts after the other.
            return ordinal - other.ordinal;
        }

        public override string ToString() { return linguaFranca ?? moniker; }
        #endregion Overrides

        #region Conversion Utility

        public static TEnumeration Convert(string moniker) { return ObjectUtil.Convert(Values, moniker); }
        /// <summary>
        /// With no phrase the moniker is returned unformatted; otherwise the phrase is the format
        /// string, so a phrase of "{0} items" with argument 3 gives "3 items".
        /// </summary>
        public String Format(params object[] args) { return linguaFranca == null ? moniker : string.Format(ToString(), args); }
        #endregion Conversion Utility
    }
}
