/*
 * Records one threshold alert, made of the ear, the tone conduction type, the frequency, the
 * threshold and the measured noise level, with each value held in a Property created by a shared
 * PropertyFactory. The default, copy and deserializing constructors each supply a value chooser to
 * CtorHelper, which registers all five properties; the deserializing path first passes the version
 * check in CreateValueChooser. Change queries, ResetIsChanged, serialization and disposal are all
 * delegated to that one factory.
 */
using System;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class ThresholdAlert : IThresholdAlert
    {
        public ThresholdAlert()
        {
            CtorHelper(new DelegateValueChooser<ThresholdAlert>(null));
        }

        public ThresholdAlert(ThresholdAlert other)
        {
            CtorHelper(new DelegateValueChooser<ThresholdAlert>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public ThresholdAlert(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Creates the five properties in order, each under its static name with the initial value
        /// the chooser picks from the matching member; every constructor passes a non-null chooser,
        /// since the first Choose call on null would throw.
        /// </summary>
        private void CtorHelper(IValueChooser<ThresholdAlert> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<ThresholdAlert>();
            propertyFactory.CreateProperty(EarPropertyName, out earProperty,
               initialValueChooser.Choose(x => x.Ear));
            propertyFactory.CreateProperty(ToneTypePropertyName, out toneTypeProperty,
               initialValueChooser.Choose(x => x.ToneType));
            propertyFactory.CreateProperty(FrequencyPropertyName, out frequencyProperty,
               initialValueChooser.Choose(x => x.Frequency));
            propertyFactory.CreateProperty(ThresholdPropertyName, out thresholdProperty,
              initialValueChooser.Choose(x => x.Threshold));
            propertyFactory.CreateProperty(NoiseLevelPropertyName, out noiseLevelProperty,
              initialValueChooser.Choose(x => x.NoiseLevel));
        }

        /// <summary>
        /// An exact version match, 1.0, returns a deserializing chooser; a stored 2.0 or 0.9
        /// instead throws FrameworkException with the newer-data phrase and Moniker, so no partly
        /// built alert is returned.
        /// </summary>
        private static IValueChooser<ThresholdAlert> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
                return new DeserializerValueChooser<ThresholdAlert>(objectSource);

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public Ear Ear { get { return earProperty.Value; } set { earProperty.Value = value; } }
        public ConductionType ToneType { get { return toneTypeProperty.Value; } set { toneTypeProperty.Value = value; } }
        public int Frequency { get { return frequencyProperty.Value; } set { frequencyProperty.Value = value; } }
        public int Threshold { get { return thresholdProperty.Value; } set { thresholdProperty.Value = value; } }

        /// <summary>
        /// Noise level in dB eg 30.2 dB SPL
        /// </summary>
        public double NoiseLevel { get { return noiseLevelProperty.Value; } set { noiseLevelProperty.Value = value; } }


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

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ThresholdAlert, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// A null serializer is skipped; otherwise the name is set to Moniker before the factory
        /// writes the five properties, and the version is written last.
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

        public const string Moniker = "ThresholdAlert";
        public const string VersionValue = "1.0";

        /// <summary>
        /// These names are computed by GetPropertyName from lambdas over the properties; as static
        /// initializers they are ready before any instance constructor calls CtorHelper.
        /// </summary>
        public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);
        public static readonly string ToneTypePropertyName = GetPropertyName(x => x.ToneType);
        public static readonly string FrequencyPropertyName = GetPropertyName(x => x.Frequency);
        public static readonly string ThresholdPropertyName = GetPropertyName(x => x.Threshold);
        public static readonly string NoiseLevelPropertyName = GetPropertyName(x => x.NoiseLevel);

        #region IDisposable implementation
        /// <summary>
        /// Disposes the factory that owns all five properties; it is set by CtorHelper in every
        /// constructor that returns an instance.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
        }
        #endregion

        #region Members
        PropertyFactory<ThresholdAlert> propertyFactory;
        Property<Ear> earProperty;
        Property<ConductionType> toneTypeProperty;
        Property<int> frequencyProperty;
        Property<int> thresholdProperty;
        Property<double> noiseLevelProperty;
        #endregion
    }
}
