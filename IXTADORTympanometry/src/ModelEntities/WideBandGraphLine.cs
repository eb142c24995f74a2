/*
 * Keeps one wide-band graph curve: its points and line type as factory-backed properties, plus
 * four plain drawing settings. CtorHelper creates the two properties from a value chooser that
 * takes defaults, another line, or a deserialization source. Only the copy constructor then
 * carries the drawing settings over, by hand. Add and Remove edit a private working list and store
 * a fresh clone into the property after each change. Equality, hashing, text and serialization
 * delegate to the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// One line of a wide-band graph (absorbance, difference, norm or WBT average curve). The
    /// points and the line type are factory properties, so they take part in equality, hashing
    /// and serialization; the drawing settings belong to the view and are neither compared nor
    /// stored.
    /// </summary>
    public class WideBandGraphLine : NotifyPropertyChanged, IWideBandGraphLine, ISerializable, IDisposable
    {
        /// <summary>
        /// Element name that Serialize sets after the property values have been written.
        /// </summary>
        public const string Moniker = "WideBandGraphLine";

        private const string VersionValue = "1.0";

        /// <summary>
        /// Keys of the two factory properties, taken once per type from the property lambdas.
        /// </summary>
        public static readonly string XyPairsPropertyName = GetPropertyName(x => x.XyPairs);
        public static readonly string WbAbsGraphLineTypePropertyName = GetPropertyName(x => x.WbAbsGraphLineType);

        private PropertyFactory<WideBandGraphLine> propertyFactory;
        private Property<List<XyPair>> xyPairsProperty;
        private Property<WbAbsGraphLineType> wbAbsGraphLineTypeProperty;
        /// <summary>
        /// Never handed out; XyPairs returns the property's list instead.
        /// </summary>
        private List<XyPair> xyPairs;

        public WideBandGraphLine()
        {
            CtorHelper(new DelegateValueChooser<WideBandGraphLine>(null));
        }

        public WideBandGraphLine(WideBandGraphLine other)
        {
            CtorHelper(new DelegateValueChooser<WideBandGraphLine>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
            // Set after CtorHelper by plain assignment, so the style, brush and dash collection
            // are the same objects as the other line's, not copies.
            LineStyle = other.LineStyle;
            LineStroke = other.LineStroke;
            LineStrokeThickness = other.LineStrokeThickness;
            LineDashArray = other.LineDashArray;
        }

        public WideBandGraphLine(IObjectSource objectSource)
        {
            // A deserialized line starts with null style, brush and dash array and a thickness of
            // 0, since the drawing settings are not part of the stored data.
            CtorHelper(new DeserializerValueChooser<WideBandGraphLine>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<WideBandGraphLine> initialValueChooser)
        {
            // The factory is built first and given the base class's OnPropertyChangedEvent for the
            // properties it creates.
            propertyFactory = new PropertyFactory<WideBandGraphLine>(OnPropertyChangedEvent);
            // Each call fills its out field, so the getters work only after both calls have run.
            propertyFactory.CreateProperty(XyPairsPropertyName, out xyPairsProperty, initialValueChooser.Choose(x => x.XyPairs));
            propertyFactory.CreateProperty(WbAbsGraphLineTypePropertyName, out wbAbsGraphLineTypeProperty, initialValueChooser.Choose(x => x.WbAbsGraphLineType));

            // As in DiagnosticLine, xyPairs is the working list that Add and Remove change, and
            // the property gets a copy of it after each change.
            xyPairs = xyPairsProperty.Value == null ? new List<XyPair>() : ObjectUtil.Clone(xyPairsProperty.Value);
        }

        public IEnumerable<XyPair> XyPairs
        {
            // Returns the property's list, not the working list. When the initial value was null,
            // this stays null until the first Add, because the constructor replaces only the
            // working list.
            get { return xyPairsProperty.Value; }
        }

        public WbAbsGraphLineType WbAbsGraphLineType
        {
            get { return wbAbsGraphLineTypeProperty.Value; }
            set { wbAbsGraphLineTypeProperty.Value = value; }
        }

        /// <summary>
        /// Plain auto-properties that do not go through the factory, so setting them raises no
        /// change notice.
        /// </summary>
        public Style LineStyle { get; set; }

        public Brush LineStroke { get; set; }

        /// <summary>
        /// Stays 0 unless it is set or copied from another line.
        /// </summary>
        public double LineStrokeThickness { get; set; }

        public DoubleCollection LineDashArray { get; set; }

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
            // calls; on false the property is untouched.
            bool result = xyPairs.Remove(xyPair);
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
            // Property values go first; the element name and version are set afterwards.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as WideBandGraphLine;
            // e.g. two lines with the same points and line type but different LineStroke compare
            // equal.
            return other != null && propertyFactory.Equals(other.propertyFactory);
        }

        public override int GetHashCode()
        {
            // Hashes the same factory state that Equals compares.
            return propertyFactory.GetHashCode();
        }

        public override string ToString()
        {
            return propertyFactory.ToString();
        }

        private static string GetPropertyName(Expression<Func<WideBandGraphLine, object>> propertyExpression)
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
