/*
 * Holds a point's X, Y and Phase as three Property objects owned by a PropertyFactory. Every
 * constructor funnels into CtorHelper with an IValueChooser: raw coordinates wrapped in an
 * Initializer, another XyPair read directly, or values from a deserialized IObjectSource. Equals,
 * GetHashCode, ToString and Serialize all hand off to the factory, so two pairs agree exactly when
 * their factories do. Unlike UserDefinedFieldData, the factory here is created without a change
 * callback.
 */
using System;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// Represents a single point in an X-Y plane
    /// </summary>
    public class XyPair : IXyPair, ISerializable, IDisposable
    {
        public const string PeakPointMoniker = "PeakPoint";

        public const string Moniker = "XyPair";
        /// <summary>
        /// Written after the factory has serialized the properties.
        /// </summary>
        private const string VersionValue = "1.2";
        /// <summary>
        /// Public so outside code can use the same keys the factory is built with.
        /// </summary>
        public static readonly string XPropertyName = GetPropertyName(x => x.X);
        public static readonly string YPropertyName = GetPropertyName(x => x.Y);
        public static readonly string PhasePropertyName = GetPropertyName(x => x.Phase);

        #region Construction

        private PropertyFactory<XyPair> propertyFactory;
        private Property<double> xProperty;
        private Property<double> yProperty;
        private Property<double> phaseProperty;

        /// <summary>
        /// Leaves all three values NaN, since the two-argument constructor also sets Phase to NaN.
        /// </summary>
        public XyPair()
            : this(double.NaN, double.NaN)
        {
        }

        /// <summary>
        /// Phase defaults to NaN when only coordinates are given.
        /// </summary>
        public XyPair(double x, double y)
        {
            var initializer = new Initializer {X = x, Y = y, Phase = double.NaN};

            CtorHelper(new DelegateValueChooser<IXyPair>(initializer));
        }

        public XyPair(double x, double y, double phase)
        {
            var initializer = new Initializer {X = x, Y = y, Phase = phase};

            CtorHelper(new DelegateValueChooser<IXyPair>(initializer));
        }

        /// <summary>
        /// The other pair serves directly as the value source, so the copy gets its own factory
        /// initialized from other's current X, Y and Phase.
        /// </summary>
        public XyPair(XyPair other)
        {
            var verifiedOther = ArgumentUtil.VerifyMandatoryArgument(other, nameof(other));

            CtorHelper(new DelegateValueChooser<IXyPair>(verifiedOther));
        }

        public XyPair(IObjectSource objectSource)
        {
            var verifiedSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));

            CtorHelper(new DeserializerValueChooser<IXyPair>(verifiedSource));
        }

        /// <summary>
        /// Must run before any accessor, since the Property fields are unassigned until
        /// CreateProperty fills them.
        /// </summary>
        private void CtorHelper(IValueChooser<IXyPair> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<XyPair>();

            propertyFactory.CreateProperty(
                XPropertyName,
                out xProperty,
                initialValueChooser.Choose(x => x.X));

            propertyFactory.CreateProperty(
                YPropertyName,
                out yProperty,
                initialValueChooser.Choose(x => x.Y));

            propertyFactory.CreateProperty(
                PhasePropertyName,
                out phaseProperty,
                initialValueChooser.Choose(x => x.Phase));
        }

        private class Initializer : IXyPair
        {
            public double X { get; set; }
            public double Y { get; set; }
            public double Phase { get; set; }
        }

        #endregion

        public double X
        {
            get { return xProperty.Value; }
            set { xProperty.Value = value; }
        }

        public double Y
        {
            get { return yProperty.Value; }
            set { yProperty.Value = value; }
        }

        public double Phase
        {
            get { return phaseProperty.Value; }
            set { phaseProperty.Value = value; }
        }

        /// <summary>
        /// Fixes the lambda parameter to XyPair so the static name fields above stay short.
        /// </summary>
        private static string GetPropertyName(Expression<Func<XyPair, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// A null serializer is ignored; Name and version are set after the factory writes the
        /// values.
        /// </summary>
        public virtual void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            // serialize the properties
            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// The as-cast makes null, other types and non-pair objects return false; subclasses still
        /// compare through the factory.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var value = obj as XyPair;

            return (value != null) && propertyFactory.Equals(value.propertyFactory);
        }

        public override string ToString()
        {
            return propertyFactory.ToString();
        }

        /// <summary>
        /// Delegating to the same factory as Equals keeps hash codes consistent with equality.
        /// </summary>
        public override int GetHashCode()
        {
            return propertyFactory.GetHashCode();
        }

        #region IDisposable

        /// <summary>
        /// The null-conditional tolerates a factory that was never created.
        /// </summary>
        public void Dispose()
        {
            propertyFactory?.Dispose();
        }

        #endregion
    }
}
