/*
 * Holds a set of speech and noise measurement values for an ear (total SNR, SNR50, speech level
 * and transducer) as change-notifying, serializable and comparable state. Each constructor picks a
 * value source and passes it to CtorHelper: fresh defaults from the nested Initializer, another
 * instance, or a deserializing object source. CtorHelper asks one shared property factory to
 * create a wrapper per property, seeded from that source. The public properties read and write
 * through those wrappers. Serialize, Equals, GetHashCode and Dispose all delegate to the same
 * factory, so CtorHelper has to run before any of them.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public class BkbEar : NotifyPropertyChanged, IBkbEar, ICustomSerializable, IDisposable
    {
        /// <summary>
        /// Serialize writes this as the serializer name, followed by VersionValue.
        /// </summary>
        public const string Moniker = "BkbEar";

        /// <summary>
        /// v1.0 : initial revision<br/>
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// These names are resolved once from lambdas, so renaming a property changes, along with
        /// it, the key string passed to CreateProperty.
        /// </summary>
        public static readonly string TotalSNRPropertyName = GetPropertyName(x => x.TotalSNR);
        public static readonly string IntensityHLPropertyName = GetPropertyName(x => x.IntensityHL);
        public static readonly string TransducerTypePropertyName = GetPropertyName(x => x.TransducerType);
        public static readonly string Snr50PropertyName = GetPropertyName(x => x.Snr50);

        private PropertyFactory<BkbEar> propertyFactory;
        private Property<SignalToNoiseRatio> totalSnrProperty;
        private Property<SignalToNoiseRatio> snr50Property;
        private Property<Decibel> intensityHlProperty;
        private Property<string> transducerProperty;

        /// <summary>
        /// Starts from an Initializer whose auto-properties hold their type defaults;
        /// TransducerType, for example, starts as null.
        /// </summary>
        public BkbEar()
        {
            this.CtorHelper(new DelegateValueChooser<IBkbEar>(new Initializer()));
        }

        /// <summary>
        /// Takes its values by reading each property of other through the chooser, after other has
        /// passed VerifyMandatoryArgument.
        /// </summary>
        public BkbEar(BkbEar other)
        {
            this.CtorHelper(new DelegateValueChooser<BkbEar>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        /// <summary>
        /// Rebuilds an instance by seeding every property from values read out of objectSource.
        /// </summary>
        public BkbEar(IObjectSource objectSource)
        {
            this.CtorHelper(new DeserializerValueChooser<BkbEar>(objectSource));
        }

        /// <summary>
        /// Every constructor ends here. The factory is built with this object's change callback,
        /// then each CreateProperty call pairs a name constant with its field and with the value
        /// the chooser selects through the matching lambda.
        /// </summary>
        private void CtorHelper(IValueChooser<IBkbEar> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<BkbEar>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(TotalSNRPropertyName, out this.totalSnrProperty, initialValueChooser.Choose(x => x.TotalSNR));
            this.propertyFactory.CreateProperty(Snr50PropertyName, out this.snr50Property, initialValueChooser.Choose(x => x.Snr50));
            this.propertyFactory.CreateProperty(IntensityHLPropertyName, out this.intensityHlProperty, initialValueChooser.Choose(x => x.IntensityHL));
            this.propertyFactory.CreateProperty(TransducerTypePropertyName, out this.transducerProperty, initialValueChooser.Choose(x => x.TransducerType));
        }

        /// <summary>
        /// The SNR of the final step at which the threshold was measured
        /// </summary>
        public SignalToNoiseRatio TotalSNR
        {
            get => this.totalSnrProperty.Value;
            set => this.totalSnrProperty.Value = value;
        }

        /// <summary>
        /// The speech and noise levels that correspond to a subject's 50% speech threshold based on a noise level that is fixed at 70 dBA.
        /// </summary>
        public SignalToNoiseRatio Snr50
        {
            get => this.snr50Property.Value;
            set => this.snr50Property.Value = value;
        }

        /// <summary>
        /// Total speech level at the subject's position.
        /// </summary>
        public Decibel IntensityHL
        {
            get => this.intensityHlProperty.Value;
            set => this.intensityHlProperty.Value = value;
        }

        public string TransducerType
        {
            get => this.transducerProperty.Value;
            set => this.transducerProperty.Value = value;
        }

        /// <summary>
        /// Writes the moniker first, then the version, then whatever the factory serializes for the
        /// property values.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Fixes the lambda's source type to BkbEar, so the static name fields above can be written
        /// as short lambdas.
        /// </summary>
        private static string GetPropertyName(Expression<Func<BkbEar, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (!(obj is BkbEar retval))
            {
                return false;
            }

            // Two distinct instances are equal only when both the base comparison and the factory
            // comparison succeed; GetHashCode mixes the same two parts so equal objects hash
            // alike.
            return base.Equals(obj) && this.propertyFactory.Equals(retval.propertyFactory);
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), this.propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Releases the factory created in CtorHelper.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory.Dispose();
        }

        /// <summary>
        /// Value source for the parameterless constructor; its Serialize writes nothing.
        /// </summary>
        private class Initializer : IBkbEar, ICustomSerializable
        {
            public SignalToNoiseRatio TotalSNR { get; set; }
            public SignalToNoiseRatio Snr50 { get; set; }
            public Decibel IntensityHL { get; set; }
            public string TransducerType { get; set; }
            public string WordList { get; set; }

            public void Serialize(ISerializer serializer)
            {
            }
        }
    }
}
