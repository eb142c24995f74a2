/*
 * Holds the settings for drawing a line: a color string, an integer thickness, and the dash and
 * gap lengths of its stroke. Each of the three constructors builds an IValueChooser and hands it
 * to CtorHelper. Two constructors build it over a private Initializer holding either defaults or
 * copied values, and the third builds it over a deserializing object source. CtorHelper creates
 * one factory-backed property per setting and fills it from that chooser. The public properties
 * read and write those factory properties, so change tracking, change notification, serialization
 * and disposal all go through the single PropertyFactory.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class LineConfiguration : Configuration, ILineConfiguration, ICustomSerializable
    {
        #region  -  Properties  ----------------------------------------------------------------
        public const string Moniker = "LineConfiguration";
        public const string VersionValue = "1.0";

        /// <summary>
        /// The names are taken from lambdas rather than string literals, so renaming a property
        /// keeps its key in step. Static initialization runs before any constructor, so CtorHelper
        /// can rely on these names being set.
        /// </summary>
        public static readonly string ColorPropertyName = GetPropertyName(x => x.Color);
        public static readonly string ThicknessPropertyName = GetPropertyName(x => x.Thickness);
        public static readonly string StrokeDashLengthPropertyName = GetPropertyName(x => x.StrokeDashLength);
        public static readonly string StrokeGapLengthPropertyName = GetPropertyName(x => x.StrokeGapLength);
        #endregion

        #region  -  Fields  --------------------------------------------------------------------
        /// <summary>
        /// Owns every property field below. It is created in CtorHelper, so every member that uses
        /// it assumes a constructor has already run CtorHelper.
        /// </summary>
        private PropertyFactory<LineConfiguration> propertyFactory;
        private Property<string> colorProperty;
        private Property<int> thicknessProperty;
        private Property<double> strokeDashLengthProperty;
        private Property<double> strokeGapLengthProperty;
        #endregion

        #region  -  Methods  -------------------------------------------------------------------

        public LineConfiguration()
        {
            // These defaults match the fallbacks that CtorHelper applies. A fresh instance and a
            // deserialized one that came back with null or MinValue sentinels therefore end up
            // with the same values.
            Initializer initializer = new Initializer
                                      {
                                          Color = "#000000",
                                          Thickness = 1,
                                          StrokeDashLength = 1,
                                          StrokeGapLength = 0
                                      };
            CtorHelper(new DelegateValueChooser<ILineConfiguration>(initializer));
        }

        public LineConfiguration(LineConfiguration other)
        {
            // Every copied value is a string or a number, so the copy keeps no reference to
            // mutable state of other. A null other throws on the first property read.
            Initializer initializer = new Initializer
                                      {
                                          Color = other.Color,
                                          Thickness = other.Thickness,
                                          StrokeDashLength = other.StrokeDashLength,
                                          StrokeGapLength = other.StrokeGapLength
            };
            CtorHelper(new DelegateValueChooser<ILineConfiguration>(initializer));
        }

        /// <summary>
        /// Save this instance as a deserialized object 
        /// </summary>
        /// <param name="objectSource"></param>
        public LineConfiguration(IObjectSource objectSource)
        {
            // Values come from the object source rather than from an initializer. Any null or
            // MinValue that comes back is replaced with a default in CtorHelper.
            CtorHelper(new DeserializerValueChooser<ILineConfiguration>(objectSource));
        }

        /// <summary>
        /// Runs from every constructor and must come before any property access. The four backing
        /// fields stay null until CreateProperty assigns them through its out parameters.
        /// </summary>
        private void CtorHelper(IValueChooser<ILineConfiguration> initialValueChooser)
        {
            // The factory is given the base class's OnPropertyChangedEvent, so changes made
            // through these properties are passed to that handler.
            propertyFactory = new PropertyFactory<LineConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(ColorPropertyName, out colorProperty, initialValueChooser.Choose(x => x.Color));
            propertyFactory.CreateProperty(ThicknessPropertyName, out thicknessProperty, initialValueChooser.Choose(x => x.Thickness));
            propertyFactory.CreateProperty(StrokeDashLengthPropertyName, out strokeDashLengthProperty, initialValueChooser.Choose(x => x.StrokeDashLength));
            propertyFactory.CreateProperty(StrokeGapLengthPropertyName, out strokeGapLengthProperty, initialValueChooser.Choose(x => x.StrokeGapLength));
            // Fallbacks run after the properties are created. A null color becomes black, and a
            // value equal to its type's MinValue is treated as unset. For example, a thickness of
            // int.MinValue (-2147483648) becomes 1, and a dash length of double.MinValue becomes
            // 1.
            if (colorProperty.Value == null)
            {
                colorProperty.Value = "#000000";
            }

            if (thicknessProperty.Value.Equals(int.MinValue))
            {
                thicknessProperty.Value = 1;
            }

            if (strokeDashLengthProperty.Value.Equals(double.MinValue))
            {
                strokeDashLengthProperty.Value = 1;
            }

            if (strokeGapLengthProperty.Value.Equals(double.MinValue))
            {
                strokeGapLengthProperty.Value = 0;
            }
        }

        #endregion



        public string Color
        {
            get => colorProperty.Value;
            set => colorProperty.Value = value;
        }

        public int Thickness
        {
            get => thicknessProperty.Value;
            set => thicknessProperty.Value = value;
        }

        public double StrokeDashLength
        {
            get => strokeDashLengthProperty.Value;
            set => strokeDashLengthProperty.Value = value;
        }

        public double StrokeGapLength
        {
            get => strokeGapLengthProperty.Value;
            set => strokeGapLengthProperty.Value = value;
        }

        /// <summary>
        /// A plain holder that implements ILineConfiguration, so the value chooser can read initial
        /// values through the same interface selectors used in CtorHelper.
        /// </summary>
        private class Initializer : ILineConfiguration
        {
            public String Color { get; set; }
            public int Thickness { get; set; }
            public double StrokeDashLength {get; set; }
            public double StrokeGapLength { get; set; }
        }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;            // All top-level data objects are given the name as their moniker
            // The version is written ahead of the property values. Readers such as
            // PatientInformationConfiguration read it first in order to pick a value chooser.
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Return true, when any entry is changed.
        /// </summary>
        public bool IsChanged()
        {
            // Covers all four properties at once, since each of them was created through this
            // factory.
            return propertyFactory.IsChanged();
        }


        public void ResetIsChanged()
        {
            // Resets change tracking through the same factory that IsChanged queries.
            propertyFactory.ResetIsChanged();
        }


        /// <summary>
        /// Returns the results of the propertyExpression as a property name.
        /// </summary>
        /// <remarks>
        /// This method provides a quick, easy method to extract the propertyname from a lambda expression, without having to hard-code strings.
        /// IE - we can obtain the property name "TimeAtPeak" from the lambda expression "x = > x.TimeAtPeak
        /// </remarks>
        private static string GetPropertyName (Expression<Func<LineConfiguration, object>> propertyExpression) => TypeUtil.GetPropertyName(propertyExpression);


        public void Dispose()
        {
            // Releases the factory, which created all four properties. The class has no other
            // fields that hold disposable state.
            propertyFactory.Dispose();
        }
    }
}
