/*
 * Holds one measured result for an ear as change-notifying, serializable and comparable state:
 * side, operator group identifier, two SNR values, speech level, transducer and word list. Every
 * constructor goes through CtorHelper with one of three value sources: defaults from the nested
 * Initializer, the values of an existing instance, or values read from an object source.
 * CtorHelper creates one factory-made wrapper per property, seeded from that source. Property
 * getters and setters go through those wrappers, and Serialize writes a moniker and version ahead
 * of the factory's own output. Equals, GetHashCode and Dispose also rely on the factory built in
 * CtorHelper.
 */
using System;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public class BkbMeasured : NotifyPropertyChanged, IBkbMeasured, ICustomSerializable, IDisposable
    {
        /// <summary>
        /// Serialize writes this as the serializer name, ahead of the version string below.
        /// </summary>
        public const string Moniker = "BkbMeasured";

        /// <summary>
        /// v1.0 : initial revision<br/>
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Each name is taken from the property its lambda selects, not from the constant's own
        /// name.
        /// </summary>
        public static readonly string EarSidePropertyName = TypeUtil.GetPropertyName<BkbMeasured>(x => x.EarSide);
        public static readonly string GroupIDPropertyName = TypeUtil.GetPropertyName<BkbMeasured>(x => x.GroupID);
        public static readonly string TotalSNRPropertyName = TypeUtil.GetPropertyName<BkbMeasured>(x => x.TotalSNR);
        /// <summary>
        /// Despite the constant's name, this holds the name of Snr50, so the snrLossProperty
        /// wrapper is registered under that key; renaming only the constant leaves the key
        /// unchanged.
        /// </summary>
        public static readonly string SnrLossPropertyName = TypeUtil.GetPropertyName<BkbMeasured>(x => x.Snr50);
        /// <summary>
        /// Follows the property's actual spelling IntensityHl, not the HL used in the constant
        /// name.
        /// </summary>
        public static readonly string IntensityHLPropertyName = TypeUtil.GetPropertyName<BkbMeasured>(x => x.IntensityHl);
        public static readonly string TransducerTypePropertyName = TypeUtil.GetPropertyName<BkbMeasured>(x => x.TransducerType);
        public static readonly string WordListPropertyName = TypeUtil.GetPropertyName<BkbMeasured>(x => x.WordList);

        private PropertyFactory<BkbMeasured> propertyFactory;
        private Property<Ear> earSideProperty;
        private Property<string> groupIDProperty;
        private Property<SignalToNoiseRatio> totalSNRProperty;
        private Property<SignalToNoiseRatio> snrLossProperty;
        private Property<Decibel> intensityHLProperty;
        private Property<string> transducerProperty;
        private Property<string> wordListProperty;

        /// <summary>
        /// Parameterless path: values come from an Initializer, so strings such as GroupID,
        /// TransducerType and WordList start as null.
        /// </summary>
        public BkbMeasured()
        {
            this.CtorHelper(new DelegateValueChooser<IBkbMeasured>(new Initializer()));
        }

        /// <summary>
        /// Copies values by reading each property of other through the chooser, after other has
        /// passed VerifyMandatoryArgument.
        /// </summary>
        public BkbMeasured(BkbMeasured other)
        {
            this.CtorHelper(new DelegateValueChooser<BkbMeasured>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        /// <summary>
        /// Rebuilds an instance by seeding all seven properties from values read out of
        /// objectSource.
        /// </summary>
        public BkbMeasured(IObjectSource objectSource)
        {
            this.CtorHelper(new DeserializerValueChooser<BkbMeasured>(objectSource));
        }

        /// <summary>
        /// Builds the factory with this object's change callback, then registers seven properties.
        /// Each call ties a name constant to its field and to the value the chooser picks with the
        /// matching lambda, so the constant and the lambda on one line must name the same member or
        /// a property is seeded from the wrong value.
        /// </summary>
        private void CtorHelper(IValueChooser<IBkbMeasured> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<BkbMeasured>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(EarSidePropertyName, out this.earSideProperty, initialValueChooser.Choose(x => x.EarSide));
            this.propertyFactory.CreateProperty(GroupIDPropertyName, out this.groupIDProperty, initialValueChooser.Choose(x => x.GroupID));
            this.propertyFactory.CreateProperty(TotalSNRPropertyName, out this.totalSNRProperty, initialValueChooser.Choose(x => x.TotalSNR));
            this.propertyFactory.CreateProperty(SnrLossPropertyName, out this.snrLossProperty, initialValueChooser.Choose(x => x.Snr50));
            this.propertyFactory.CreateProperty(IntensityHLPropertyName, out this.intensityHLProperty, initialValueChooser.Choose(x => x.IntensityHl));
            this.propertyFactory.CreateProperty(TransducerTypePropertyName, out this.transducerProperty, initialValueChooser.Choose(x => x.TransducerType));
            this.propertyFactory.CreateProperty(WordListPropertyName, out this.wordListProperty, initialValueChooser.Choose(x => x.WordList));
        }

        /// <summary>
        /// Like every property in this class, reads and writes go to the wrapper created in
        /// CtorHelper rather than to a plain field.
        /// </summary>
        public Ear EarSide
        {
            get => this.earSideProperty.Value;
            set => this.earSideProperty.Value = value;
        }

        /// <summary>
        /// An arbitrary group identifier applied by the operator, which can be used identify multiple tests as a &quot;test battery&quot;.
        /// </summary>
        public string GroupID
        {
            get => this.groupIDProperty.Value;
            set => this.groupIDProperty.Value = value;
        }

        /// <summary>
        /// The SNR of the final step at which the threshold was measured
        /// </summary>
        public SignalToNoiseRatio TotalSNR
        {
            get => this.totalSNRProperty.Value;
            set => this.totalSNRProperty.Value = value;
        }

        /// <summary>
        /// SNR Loss
        /// </summary>
        public SignalToNoiseRatio Snr50
        {
            get => this.snrLossProperty.Value;
            set => this.snrLossProperty.Value = value;
        }

        /// <summary>
        /// Total speech level at the subject's position.
        /// </summary>
        public Decibel IntensityHl
        {
            get => this.intensityHLProperty.Value;
            set => this.intensityHLProperty.Value = value;
        }

        public string TransducerType
        {
            get => this.transducerProperty.Value;
            set => this.transducerProperty.Value = value;
        }

        public string WordList
        {
            get => this.wordListProperty.Value;
            set => this.wordListProperty.Value = value;
        }

        /// <summary>
        /// Writes the moniker, then the version, then the property values held by the factory, in
        /// that order.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// A reference match short-circuits; otherwise the other object must be a BkbMeasured, and
        /// both the base comparison and the factory comparison must succeed.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (!(obj is BkbMeasured retval))
            {
                return false;
            }

            return base.Equals(obj) && this.propertyFactory.Equals(retval.propertyFactory);
        }

        /// <summary>
        /// Combines the same two parts that Equals compares, so equal instances produce equal hash
        /// codes.
        /// </summary>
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
        /// Value source for the parameterless constructor; its auto-properties keep type defaults
        /// and its Serialize writes nothing.
        /// </summary>
        private class Initializer : IBkbMeasured, ICustomSerializable
        {
            public Ear EarSide { get; set; }
            public string GroupID { get; set; }
            public SignalToNoiseRatio TotalSNR { get; set; }
            public SignalToNoiseRatio Snr50 { get; set; }
            public Decibel IntensityHl { get; set; }
            public string TransducerType { get; set; }
            public string WordList { get; set; }

            public void Serialize(ISerializer serializer)
            {
            }
        }
    }
}
