namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// Stores structure of signal to noise loss.
    /// </summary>
    public class QuickSinEar : NotifyPropertyChanged, IQuickSinEar, IDisposable
    {
        /// <summary>
        /// Describes a collection of concern.
        /// </summary>
        public const string Moniker = "QuickSinEar";

        /// <summary>
        /// Internal version number for serialization.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string BasicToNoiseRatioPropertyName = GetPropertyName(x => x.BasicSNRLossAvg);

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string HfeSignalToNoiseRatioPropertyName = GetPropertyName(x => x.HfeSNRLossAvg);

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string HfeLpSignalToNoiseRatioPropertyName = GetPropertyName(x => x.HfeLpSNRLossAvg);

        /// <summary>
        /// Holds property implementation.
        /// </summary>
        private PropertyFactory<QuickSinEar> propertyFactory;

        /// <summary>
        /// Holds property implementation.
        /// </summary>
        private Property<SignalToNoiseRatio> basicProperty;

        /// <summary>
        /// Holds property implementation.
        /// </summary>
        private Property<SignalToNoiseRatio> hfeProperty;

        /// <summary>
        /// Holds property implementation.
        /// </summary>
        private Property<SignalToNoiseRatio> hfeLpProperty;

        /// <summary>
        /// Default instance: every value starts as the default of the empty Initializer, so each
        /// SNR field holds the default of its type until set.
        /// </summary>
        public QuickSinEar()
        {
            // The Initializer only supplies starting values; its Serialize writes nothing, and it
            // is not kept after construction.
            Initializer initializer = new Initializer();
            this.CtorHelper(new DelegateValueChooser<IQuickSinEar>(initializer));
        }

        /// <summary>
        /// Copy constructor: the new instance takes its starting values from another QuickSinEar; a
        /// null argument is rejected by the mandatory-argument check before any property is
        /// created.
        /// </summary>
        public QuickSinEar(QuickSinEar other)
        {
            this.CtorHelper(new DelegateValueChooser<QuickSinEar>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Rebuilds an instance from serialized data, reading each value under the same property
        /// names that Serialize writes.
        /// </summary>
        public QuickSinEar(IObjectSource objectSource)
        {
            this.CtorHelper(new DeserializerValueChooser<QuickSinEar>(objectSource));
        }

        /// <summary>
        /// Shared by all constructors so that each one registers the same three properties, under
        /// the same names, wired to the same change notification.
        /// </summary>
        private void CtorHelper(IValueChooser<IQuickSinEar> initialValueChooser)
        {
            // The factory must exist before any CreateProperty call, and each created property
            // raises this object's change event through it.
            this.propertyFactory = new PropertyFactory<QuickSinEar>(this.OnPropertyChangedEvent);
            // The registered name is the key for change notification, equality and serialization,
            // so renaming a property changes the key that older serialized data is read by.
            this.propertyFactory.CreateProperty(
                BasicToNoiseRatioPropertyName,
                out this.basicProperty,
                initialValueChooser.Choose(x => x.BasicSNRLossAvg));
            this.propertyFactory.CreateProperty(
                HfeSignalToNoiseRatioPropertyName,
                out this.hfeProperty,
                initialValueChooser.Choose(x => x.HfeSNRLossAvg));
            this.propertyFactory.CreateProperty(
                HfeLpSignalToNoiseRatioPropertyName,
                out this.hfeLpProperty,
                initialValueChooser.Choose(x => x.HfeLpSNRLossAvg));
        }

        /// <summary>
        /// Gets or sets basic SNR level
        /// </summary>
        public SignalToNoiseRatio BasicSNRLossAvg
        {
            get
            {
                return this.basicProperty.Value;
            }

            set
            {
                this.basicProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets HFE SNR level
        /// </summary>
        public SignalToNoiseRatio HfeSNRLossAvg
        {
            get
            {
                return this.hfeProperty.Value;
            }

            set
            {
                this.hfeProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets HFE LP SNR level
        /// </summary>
        public SignalToNoiseRatio HfeLpSNRLossAvg
        {
            get
            {
                return this.hfeLpProperty.Value;
            }

            set
            {
                this.hfeLpProperty.Value = value;
            }
        }

        /// <summary>
        /// Writes the moniker and the version before the property values; a reader that expects
        /// this layout depends on that order, so the version should change whenever the stored
        /// properties change.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Gets the name of an entity's property.
        /// </summary>
        /// <param name="propertyExpression">Property expression</param>
        /// <returns>String of property name.</returns>
        private static string GetPropertyName(Expression<Func<QuickSinEar, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Determines if two objects are equal.
        /// </summary>
        /// <param name="obj">reference value</param>
        /// <returns>True if equal. Otherwise, False</returns>
        public override bool Equals(object obj)
        {
            // Same reference: equal without comparing any values.
            if (this == obj)
            {
                return true;
            }

            QuickSinEar other = obj as QuickSinEar;

            // Value equality depends on the base comparison as well as on the factory comparing
            // all registered property values.
            return other != null
                && base.Equals(obj)
                && this.propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Computes the hash code of this instance.
        /// </summary>
        /// <returns>Computed hash code.</returns>
        public override int GetHashCode()
        {
            // Combines the same two parts that Equals compares, so objects that compare equal
            // produce the same hash; the hash changes whenever a property value changes.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), this.propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Releases the property factory; the properties should not be used after this call.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory.Dispose();
        }
        
        /// <summary>
        /// Empty value source used only by the parameterless constructor; its auto-properties all
        /// hold default values.
        /// </summary>
        private class Initializer : IQuickSinEar
        {
            public SignalToNoiseRatio BasicSNRLossAvg { get; set; }

            public SignalToNoiseRatio HfeSNRLossAvg { get; set; }

            public SignalToNoiseRatio HfeLpSNRLossAvg { get; set; }

            /// <summary>
            /// Intentionally writes nothing; this type only supplies starting values.
            /// </summary>
            public void Serialize(ISerializer serializer) { }
        }
    }
}
