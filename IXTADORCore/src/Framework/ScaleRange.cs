/*
 * Holds a numeric range as a Minimum and a Maximum stored in factory-made properties, with
 * serialization, parsing from text, value equality and disposal. All four constructors go through
 * CtorHelper and differ only in the value chooser that supplies the starting numbers: a private
 * Initializer for fixed values, another range for copies, or an object source for deserialization.
 * Equality, hashing and text output are all handed to the property factory, so they follow the
 * stored properties.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    public class ScaleRange : IScaleRange, ISerializable, IDisposable
    {
        /// <summary>
        /// A fixed culture is used so that TryParse reads numbers the same way whatever the current
        /// thread culture is.
        /// </summary>
        private static readonly CultureInfo
            ci = new CultureInfo ( 1033 );

        public const string
            Moniker = "ScaleRange";

        /// <summary>
        /// The names come from property expressions, so they stay in step if a property is renamed;
        /// CtorHelper registers the properties under these names.
        /// </summary>
        public static readonly string
            MinimumPropertyName = GetPropertyName ( x => x.Minimum ),
            MaximumPropertyName = GetPropertyName ( x => x.Maximum );

        private const string
            VersionValue = "1.0";

        private Property<double> maximumProperty;
        private Property<double> minimumProperty;
        private PropertyFactory<ScaleRange> propertyFactory;

        /// <summary>
        ///     Initializes a new <see cref="ScaleRange" />.
        /// </summary>
        public ScaleRange ()
        {
            // The parameterless range is 0 to 100; DelegateValueChooser also relies on this as its
            // ScaleRange default.
            var initializer = new Initializer {Minimum = 0, Maximum = 100};
            CtorHelper ( new DelegateValueChooser<IScaleRange> ( initializer ) );
        }

        public ScaleRange ( double minimum, double maximum )
        {
            var initializer = new Initializer {Minimum = minimum, Maximum = maximum};
            CtorHelper ( new DelegateValueChooser<IScaleRange> ( initializer ) );
        }

        public ScaleRange ( ScaleRange other )
        {
            // The copy reads the other range's current Minimum and Maximum through the chooser's
            // accessors.
            CtorHelper ( new DelegateValueChooser<IScaleRange> ( other.VerifyMandatoryArgument ( "other" ) ) );
        }

        public ScaleRange ( IObjectSource objectSource )
        {
            CtorHelper ( new DeserializerValueChooser<IScaleRange> ( objectSource.VerifyMandatoryArgument ( "objectSource" ) ) );
        }

        private void CtorHelper ( IValueChooser<IScaleRange> initialValueChooser )
        {
            propertyFactory = new PropertyFactory<ScaleRange> ();

            // Each property gets its start value from the chooser, so this order of creation is
            // the only setup shared by every constructor.
            propertyFactory.CreateProperty ( MinimumPropertyName, out minimumProperty, initialValueChooser.Choose ( x => x.Minimum ) );
            propertyFactory.CreateProperty ( MaximumPropertyName, out maximumProperty, initialValueChooser.Choose ( x => x.Maximum ) );
        }

        #region IScaleRange Members

        public double Minimum
        {
            get { return minimumProperty.Value; }

            set { minimumProperty.Value = value; }
        }

        public double Maximum
        {
            get { return maximumProperty.Value; }

            set { maximumProperty.Value = value; }
        }

        #endregion

        private static string GetPropertyName ( Expression<Func<ScaleRange, object>> propertyExpression )
        {
            return TypeUtil.GetPropertyName ( propertyExpression );
        }

        #region ISerializable Members

        public void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing, without raising an error.
            if (serializer == null) return;
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }

        #endregion

        public override bool Equals ( object obj )
        {
            if ( ReferenceEquals ( this, obj ) )
            {
                return true;
            }

            var other = obj as ScaleRange;
            // Two ranges are equal when their property factories compare equal; GetHashCode uses
            // the same factory so equal ranges hash alike.
            return other != null && propertyFactory.Equals ( other.propertyFactory );
        }

        public override string ToString ()
        {
            return propertyFactory.ToString ();
        }

        public override int GetHashCode ()
        {
            return propertyFactory.GetHashCode ();
        }

        public static bool TryParse ( string s, out ScaleRange value )
        {
            // The out value is set before any early return, so a failed parse still yields a 0 to
            // 100 range and never null.
            value = new ScaleRange ();
            if ( string.IsNullOrEmpty ( s ) )
            {
                return false;
            }

            const string
                minimumStr = "Minimum = ",
                maximumStr = "Maximum = ";

            double minimum = 0, maximum = 0;

            // Expects text like "Minimum = 5 Maximum = 10", as produced by ToString. The minimum's
            // length is the Maximum index minus the start of the minimum value, e.g. 21 - 10 = 11
            // characters from index 10. A missing or misplaced label makes TryParse return false.
            int indexOfMinimum = s.IndexOf ( minimumStr, StringComparison.OrdinalIgnoreCase ) +
                                 minimumStr.Length;
            int indexOfMaximum = s.IndexOf ( maximumStr, StringComparison.OrdinalIgnoreCase ) +
                                 maximumStr.Length;
            // IndexOf gives -1 for a missing label, so a missing Minimum label leaves
            // indexOfMinimum at 9, below 10, and a missing or earlier Maximum label puts its start
            // before the minimum value; both return false.
            if ( indexOfMinimum < minimumStr.Length || indexOfMaximum - maximumStr.Length < indexOfMinimum )
            {
                return false;
            }
            // For "Minimum = 5 Maximum = 10" the Maximum label starts at 12, so the minimum text
            // is Substring(10, 2) = "5 " and the maximum text is Substring(22, 2) = "10".
            string strMinimum = s.Substring ( indexOfMinimum,
                                              s.IndexOf ( maximumStr, StringComparison.OrdinalIgnoreCase ) -
                                              indexOfMinimum );

            string strMaximum = s.Substring ( indexOfMaximum,
                                              s.Length - (indexOfMaximum) );

            // NumberStyles.Float allows leading and trailing white space, so "5 " parses to 5;
            // both values must parse before the range is replaced.
            if ( !string.IsNullOrEmpty ( strMinimum ) && 
                !string.IsNullOrEmpty(strMaximum) && 
                double.TryParse ( strMinimum, NumberStyles.Float, ci, out minimum ) &&
                double.TryParse ( strMaximum, NumberStyles.Float, ci, out maximum ) )
            {
                value = new ScaleRange ( minimum, maximum );
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
        }

        /// <summary>
        /// A plain IScaleRange that carries fixed start values into the DelegateValueChooser used
        /// by the value constructors.
        /// </summary>
        private class Initializer : IScaleRange
        {
            public double Minimum { get; set; }

            public double Maximum { get; set; }
        }
    }
}
