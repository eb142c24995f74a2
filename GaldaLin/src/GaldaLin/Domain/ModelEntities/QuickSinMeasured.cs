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
    /// Class defines what we store for quicksin in measured terms.
    /// </summary>
    public class QuickSinMeasured : NotifyPropertyChanged, IQuickSinMeasured, IDisposable
    {
        /// <summary>
        /// Descriptions of our collection.
        /// </summary>
        public const string Moniker = "QuickSinMeasured";

        /// <summary>
        /// Our internal version description.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string EarSidePropertyName = TypeUtil.GetPropertyName((QuickSinMeasured x) => x.EarSide);

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string GroupIDPropertyName = TypeUtil.GetPropertyName((QuickSinMeasured x) => x.GroupID);

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string TotalSNRPropertyName = TypeUtil.GetPropertyName((QuickSinMeasured x) => x.TotalSNR);

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string SnrLossPropertyName = GetPropertyName(x => x.Snr50);

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string IntensityHlPropertyName = GetPropertyName(x => x.IntensityHl);

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string TransducerTypePropertyName = TypeUtil.GetPropertyName((BkbMeasured x) => x.TransducerType);

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string WordListPropertyName = TypeUtil.GetPropertyName((BkbMeasured x) => x.WordList);

        /// <summary>
        /// Property Name of entity that was touched that cause IsModified to be True.
        /// </summary>
        public static readonly string SentanceTypePropertyName = GetPropertyName(x => x.SentenceType);

        /// <summary>
        /// Owns the eight properties below; every value access goes through it so that change
        /// events and serialization stay consistent.
        /// </summary>
        PropertyFactory<QuickSinMeasured> propertyFactory;

        Property<Ear> earSideProperty;

        Property<string> groupIDProperty;

        Property<SignalToNoiseRatio> totalSNRProperty;

        Property<SignalToNoiseRatio> snrLossProperty;

        Property<Decibel> intensityHLProperty;

        Property<string> transducerProperty;

        Property<string> wordListProperty;

        Property<string> sentenceTypeProperty;

        /// <summary>
        /// Default instance: ear, ratios and level start at the defaults of their types, and the
        /// string fields start as null.
        /// </summary>
        public QuickSinMeasured()
        {
            // The Initializer is only read during construction; none of its properties is ever
            // assigned here.
            var initializer = new Initializer();
            this.CtorHelper(new DelegateValueChooser<IQuickSinMeasured>(initializer));
        }

        /// <summary>
        /// Copy constructor: starting values come from another QuickSinMeasured; a null argument is
        /// rejected by the mandatory-argument check before any property is created.
        /// </summary>
        public QuickSinMeasured(QuickSinMeasured other)
        {
            this.CtorHelper(new DelegateValueChooser<QuickSinMeasured>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Rebuilds an instance from serialized data, reading each value under the same property
        /// names that Serialize writes.
        /// </summary>
        public QuickSinMeasured(ValbeLia.IxtadorCore.Framework.IObjectSource objectSource)
        {
            this.CtorHelper(new DeserializerValueChooser<QuickSinMeasured>(objectSource));
        }

        /// <summary>
        /// Shared by all constructors so that each one registers the same eight properties under
        /// the same names.
        /// </summary>
        void CtorHelper(IValueChooser<IQuickSinMeasured> initialValueChooser)
        {
            // The factory must be created first, because every CreateProperty call below registers
            // with it and raises its changes through this object's event.
            this.propertyFactory = new PropertyFactory<QuickSinMeasured>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(EarSidePropertyName, out this.earSideProperty, initialValueChooser.Choose(x => x.EarSide));
            this.propertyFactory.CreateProperty(GroupIDPropertyName, out this.groupIDProperty, initialValueChooser.Choose(x => x.GroupID));
            this.propertyFactory.CreateProperty(TotalSNRPropertyName, out this.totalSNRProperty, initialValueChooser.Choose(x => x.TotalSNR));
            // Registered under SnrLossPropertyName, which holds the name taken from Snr50, so
            // notifications and serialized data use that name.
            this.propertyFactory.CreateProperty(SnrLossPropertyName, out this.snrLossProperty, initialValueChooser.Choose(x => x.Snr50));
            this.propertyFactory.CreateProperty(IntensityHlPropertyName, out this.intensityHLProperty, initialValueChooser.Choose(x => x.IntensityHl));
            // The name constants for transducer type and word list are read from a different
            // type's properties, so the stored key is just the member name string, matching this
            // class only while the names stay the same.
            this.propertyFactory.CreateProperty(TransducerTypePropertyName, out this.transducerProperty, initialValueChooser.Choose(x => x.TransducerType));
            this.propertyFactory.CreateProperty(WordListPropertyName, out this.wordListProperty, initialValueChooser.Choose(x => x.WordList));
            // The constant is spelled SentanceTypePropertyName but holds the name taken from
            // SentenceType; renaming the constant does not change the serialized key.
            this.propertyFactory.CreateProperty(SentanceTypePropertyName, out this.sentenceTypeProperty, initialValueChooser.Choose(x => x.SentenceType));
        }

        #region Interface Implementations

        /// <summary>
        /// The setters below store values as given, with no range or null checks; each assignment
        /// goes through the factory property, which raises the change event.
        /// </summary>
        public Ear EarSide
        {
            get
            {
                return this.earSideProperty.Value;
            }

            set
            {
                this.earSideProperty.Value = value;
            }
        }

        /// <summary>
        /// A null or empty value is accepted as is.
        /// </summary>
        public string GroupID
        {
            get
            {
                return this.groupIDProperty.Value;
            }

            set
            {
                this.groupIDProperty.Value = value;
            }
        }

        public SignalToNoiseRatio TotalSNR
        {
            get
            {
                return this.totalSNRProperty.Value;
            }

            set
            {
                this.totalSNRProperty.Value = value;
            }
        }

        /// <summary>
        /// Backed by snrLossProperty; the two names differ, so keep them paired when editing.
        /// </summary>
        public SignalToNoiseRatio Snr50
        {
            get
            {
                return this.snrLossProperty.Value;
            }

            set
            {
                this.snrLossProperty.Value = value;
            }
        }

        public Decibel IntensityHl
        {
            get
            {
                return this.intensityHLProperty.Value;
            }

            set
            {
                this.intensityHLProperty.Value = value;
            }
        }
        #endregion

        public string TransducerType
        {
            get
            {
                return this.transducerProperty.Value;
            }

            set
            {
                this.transducerProperty.Value = value;
            }
        }

        public string WordList
        {
            get
            {
                return this.wordListProperty.Value;
            }

            set
            {
                this.wordListProperty.Value = value;
            }
        }

        public string SentenceType
        {
            get
            {
                return this.sentenceTypeProperty.Value;
            }

            set
            {
                this.sentenceTypeProperty.Value = value;
            }
        }

        /// <summary>
        /// Writes the moniker and the version before the property values; bump the version whenever
        /// the set of stored properties changes.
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
        static string GetPropertyName(Expression<Func<QuickSinMeasured, object>> propertyExpression)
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

            QuickSinMeasured other = obj as QuickSinMeasured;
            // Requires the same runtime type family, base equality and equal values for all eight
            // registered properties.
            return other != null && base.Equals(obj) && this.propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Computes the hash code of this instance.
        /// </summary>
        /// <returns>Computed hash code.</returns>
        public override int GetHashCode()
        {
            // Combines the same two parts that Equals compares; the hash changes whenever a
            // property value changes.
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
        /// Empty value source for the parameterless constructor; every member holds its type's
        /// default value.
        /// </summary>
        class Initializer : IQuickSinMeasured
        {
            public Ear EarSide { get; set; }

            public string GroupID { get; set; }

            public SignalToNoiseRatio TotalSNR { get; set; }

            public SignalToNoiseRatio Snr50 { get; set; }

            public string SentenceType { get; set; }

            public Decibel IntensityHl { get; set; }

            public string TransducerType { get; set; }

            public string WordList { get; set; }

            /// <summary>
            /// Intentionally writes nothing; this type only supplies starting values.
            /// </summary>
            public void Serialize(ISerializer serializer) { }
        }
    }
}
