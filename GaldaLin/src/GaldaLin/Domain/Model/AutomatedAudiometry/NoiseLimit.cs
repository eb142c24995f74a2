/*
 * Holds one noise-limit setting, made of a frequency, a limit level, an alert count and
 * percentage, and a NoiseLimitType, with each value kept in a Property created by a shared
 * PropertyFactory rather than in plain fields. All three constructors funnel into CtorHelper: the
 * default one passes a chooser built over null, the copy constructor one built over the other
 * instance, and the deserializing one whatever CreateValueChooser returns after checking the
 * stored version. Change tracking, serialization and disposal are all handed to that factory,
 * which therefore owns every value of the instance.
 */
using System;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class NoiseLimit : INoiseLimit
    {
        public NoiseLimit()
        {
            CtorHelper(new DelegateValueChooser<NoiseLimit>(null));
        }

        public NoiseLimit(NoiseLimit other)
        {
            CtorHelper(new DelegateValueChooser<NoiseLimit>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public NoiseLimit(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Registers the five properties with a new factory, each under its static name and with
        /// the initial value the chooser picks for that member; a property added to the class needs
        /// its own CreateProperty call here and its own name field, or its backing field stays null
        /// and its getter throws.
        /// </summary>
        private void CtorHelper(IValueChooser<NoiseLimit> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<NoiseLimit>();
            propertyFactory.CreateProperty(FrequencyPropertyName, out frequencyProperty,
               initialValueChooser.Choose(x => x.Frequency));
            propertyFactory.CreateProperty(LimitPropertyName, out limitProperty,
               initialValueChooser.Choose(x => x.Limit));
            propertyFactory.CreateProperty(AlertCountPropertyName, out alertCountProperty,
              initialValueChooser.Choose(x => x.AlertCount));
            propertyFactory.CreateProperty(AlertPercentPropertyName, out alertPercentProperty,
              initialValueChooser.Choose(x => x.AlertPercent));
            propertyFactory.CreateProperty(LimitTypePropertyName, out limitTypeProperty,
               initialValueChooser.Choose(x => x.LimitType));
        }

        /// <summary>
        /// Accepts only an exact match of VersionValue: a stored version of 1.0 yields a
        /// deserializing chooser, while 1.1, 0.9 or any other string throws FrameworkException with
        /// the newer-data phrase and this class's moniker, so the constructor never completes.
        /// </summary>
        private static IValueChooser<NoiseLimit> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
                return new DeserializerValueChooser<NoiseLimit>(objectSource);

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        /// <summary>
        /// Frequency in Hz
        /// </summary>
        public int Frequency { get { return frequencyProperty.Value; } set { frequencyProperty.Value = value; } }

        /// <summary>
        /// Noise limit in dB
        /// </summary>
        public double Limit { get { return limitProperty.Value; } set { limitProperty.Value = value; } }

        /// <summary>
        /// Number of alert samples needed to exceed noise limit in order to display warning message
        /// </summary>
        public int AlertCount { get { return alertCountProperty.Value; } set { alertCountProperty.Value = value; } }

        /// <summary>
        /// Percentage of alert samples needed to exceed noise limit in order to display warning message
        /// </summary>
        public double AlertPercent { get { return alertPercentProperty.Value; } set { alertPercentProperty.Value = value; } }

        /// <summary>
        /// Noise limit type, for example OSHA
        /// </summary>
        public NoiseLimitType LimitType { get { return limitTypeProperty.Value; } set { limitTypeProperty.Value = value; } }

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<NoiseLimit, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// A null serializer is skipped without error; otherwise the element name is set to Moniker
        /// first, then the factory writes the properties, and the version is written last.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer != null)
            {
                serializer.Name = Moniker;
                propertyFactory.Serialize(serializer);
                SerializableUtil.WriteVersion(serializer, VersionValue);
            }
        }

        public const string Moniker = "NoiseLimit";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Each key is derived by GetPropertyName from a lambda over the matching property instead
        /// of a string literal, and as static initializers these are set before any constructor
        /// reaches CtorHelper.
        /// </summary>
        public static readonly string FrequencyPropertyName = GetPropertyName(x => x.Frequency);
        public static readonly string LimitPropertyName = GetPropertyName(x => x.Limit);
        public static readonly string AlertCountPropertyName = GetPropertyName(x => x.AlertCount);
        public static readonly string AlertPercentPropertyName = GetPropertyName(x => x.AlertPercent);
        public static readonly string LimitTypePropertyName = GetPropertyName(x => x.LimitType);

        #region IDisposable implementation
        public void Dispose()
        {
            if (propertyFactory != null)
                propertyFactory.Dispose();
        }
        #endregion

        #region Members
        PropertyFactory<NoiseLimit> propertyFactory;
        Property<int> frequencyProperty;
        Property<double> limitProperty;
        Property<int> alertCountProperty;
        Property<double> alertPercentProperty;
        Property<NoiseLimitType> limitTypeProperty;
        #endregion
    }
}
