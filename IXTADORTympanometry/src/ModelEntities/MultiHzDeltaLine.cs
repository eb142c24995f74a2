/*
 * Keeps one multi-frequency delta curve as two factory-backed properties: a status and a list of
 * curve points. The three constructors differ only in where CtorHelper takes the initial values
 * from: defaults, another line, or a deserialization source. Add and Remove edit a private working
 * list and then store a fresh clone of it into the property, which is what XyPairs returns.
 * Equality, hashing, text and serialization all delegate to the property factory, so they see
 * exactly the two properties.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// One delta curve of a multi-frequency test (immittance or phase difference against probe
    /// frequency). Its values are factory properties, so equality, hashing and serialization go
    /// through the factory, and the points change only through Add and Remove.
    /// </summary>
    public class MultiHzDeltaLine : NotifyPropertyChanged, IMultiHzDeltaLine, ISerializable, IDisposable
    {
        /// <summary>
        /// Element name that Serialize sets after the property values have been written.
        /// </summary>
        public const string Moniker = "MultiHzDeltaLine";

        private const string VersionValue = "1.0";

        /// <summary>
        /// Keys of the two factory properties, taken once per type from the property lambdas; the
        /// choosers and serialization use the same members.
        /// </summary>
        public static readonly string AdmittanceStatusPropertyName = GetPropertyName(x => x.AdmittanceStatus);
        public static readonly string XyPairsPropertyName = GetPropertyName(x => x.XyPairs);

        private PropertyFactory<MultiHzDeltaLine> propertyFactory;
        private Property<AdmittanceStatus> admittanceStatusProperty;
        private Property<List<XyPair>> xyPairsProperty;
        /// <summary>
        /// Never handed out; XyPairs returns the property's list instead.
        /// </summary>
        private List<XyPair> xyPairs;

        public MultiHzDeltaLine()
        {
            CtorHelper(new DelegateValueChooser<MultiHzDeltaLine>(null));
        }

        public MultiHzDeltaLine(MultiHzDeltaLine other)
        {
            // The other line goes through ArgumentUtil's mandatory check before the chooser copies
            // its status and points.
            CtorHelper(new DelegateValueChooser<MultiHzDeltaLine>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public MultiHzDeltaLine(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<MultiHzDeltaLine>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<MultiHzDeltaLine> initialValueChooser)
        {
            // The factory is built first and given the base class's OnPropertyChangedEvent for the
            // properties it creates.
            propertyFactory = new PropertyFactory<MultiHzDeltaLine>(OnPropertyChangedEvent);
            // Each call fills its out field, so the getters work only once both calls have run;
            // the initial value is what the chooser picks for the same member.
            propertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty, initialValueChooser.Choose(x => x.AdmittanceStatus));
            propertyFactory.CreateProperty(XyPairsPropertyName, out xyPairsProperty, initialValueChooser.Choose(x => x.XyPairs));

            // As in DiagnosticLine, xyPairs is the working list that Add and Remove change, and
            // the property gets a copy of it after each change.
            xyPairs = xyPairsProperty.Value == null ? new List<XyPair>() : ObjectUtil.Clone(xyPairsProperty.Value);
        }

        public AdmittanceStatus AdmittanceStatus
        {
            get { return admittanceStatusProperty.Value; }
            set { admittanceStatusProperty.Value = value; }
        }

        public IEnumerable<XyPair> XyPairs
        {
            // Returns the property's list, not the working list. When the initial value was null,
            // this stays null until the first Add, because the constructor replaces only the
            // working list.
            get { return xyPairsProperty.Value; }
        }

        public bool Add(XyPair xyPair)
        {
            // A null point is refused and reported as false, and nothing is stored.
            if (xyPair == null)
            {
                return false;
            }
            xyPairs.Add(xyPair);
            // Storing a new value is what goes through the factory; a point put straight into
            // xyPairs would not show in XyPairs until the next Add or successful Remove.
            xyPairsProperty.Value = ObjectUtil.Clone(xyPairs);
            return true;
        }

        public void Add(IEnumerable<XyPair> xyPairsToAdd)
        {
            // A null sequence is ignored; an empty one still stores an empty list, so XyPairs is
            // no longer null afterwards.
            if (xyPairsToAdd == null)
            {
                return;
            }
            xyPairs.AddRange(xyPairsToAdd);
            xyPairsProperty.Value = ObjectUtil.Clone(xyPairs);
        }

        public bool Remove(XyPair xyPair)
        {
            // List.Remove drops only the first matching entry, so a point added twice needs two
            // calls.
            bool result = xyPairs.Remove(xyPair);
            // On false the property keeps its current value.
            if (result)
            {
                xyPairsProperty.Value = ObjectUtil.Clone(xyPairs);
            }
            return result;
        }

        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                // With no serializer nothing is written.
                return;
            }
            // Property values go first; the element name and version are set on the serializer
            // afterwards.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as MultiHzDeltaLine;
            // Two lines with the same status and the same points compare equal even as separate
            // instances.
            return other != null && propertyFactory.Equals(other.propertyFactory);
        }

        public override int GetHashCode()
        {
            // Hashes the same factory state that Equals compares, so the hash changes when the
            // status or the points change.
            return propertyFactory.GetHashCode();
        }

        public override string ToString()
        {
            return propertyFactory.ToString();
        }

        private static string GetPropertyName(Expression<Func<MultiHzDeltaLine, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
            // Disposes every point in the property's list and then empties it; the null checks
            // cover a line whose list was never stored.
            xyPairsProperty.Value?.ForEach(xyPair => xyPair.Dispose());
            xyPairsProperty.Value?.Clear();
        }
    }
}
