namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
    public class WBAsorbanceData : TympanometryWideBandProperties, IWBAsorbanceData
    {
        #region Constants and Fields

        /// <summary>
        /// ID of WBAsorbanceData.
        /// </summary>
        public const string Moniker = "WBAsorbanceData";

        /// <summary>
        /// Version string value defined by this class.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Name of the <see cref="Pressure"/> property.
        /// </summary>
        public static readonly string PressurePropertyName = GetPropertyName(x => x.Pressure);

        /// <summary>
        /// The <see cref="AdultAvg"/> property's name.
        /// </summary>
        public static readonly string AdultAvgPropertyName = GetPropertyName(x => x.AdultAvg);

        /// <summary>
        /// The <see cref="ChildAvg"/> property's name.
        /// </summary>
        public static readonly string ChildAvgPropertyName = GetPropertyName(x => x.ChildAvg);

        /// <summary>
        /// The <see cref="CustomAvg"/> property's name.
        /// </summary>
        public static readonly string CustomAvgPropertyName = GetPropertyName(x => x.CustomAvg);

        /// <summary>
        /// The <see cref="AsorbanceData"/> property's name.
        /// </summary>
        public static readonly string AsorbanceDataPropertyName = GetPropertyName(x => x.AsorbanceData);

        /// <summary>
        /// The <see cref="AsorbanceDatasP1"/> property's name.
        /// </summary>
        public static readonly string AsorbanceDatasP1PropertyName = GetPropertyName(x => x.AsorbanceDatasP1);

        /// <summary>
        /// The <see cref="AsorbanceDatasP2"/> property's name.
        /// </summary>
        public static readonly string AsorbanceDatasP2PropertyName = GetPropertyName(x => x.AsorbanceDatasP2);

        /// <summary>
        /// The <see cref="AsorbanceDatasP3"/> property's name.
        /// </summary>
        public static readonly string AsorbanceDatasP3PropertyName = GetPropertyName(x => x.AsorbanceDatasP3);

        /// <summary>
        /// The factory used to construct the properties.
        /// </summary>
        private PropertyFactory<WBAsorbanceData> propertyFactory;

        /// <summary>
        /// The <see cref="Pressure"/> property value holder.
        /// </summary>
        private Property<double> pressureProperty;

        /// <summary>
        /// The <see cref="AdultAvg"/> property value holder.
        /// </summary>
        private Property<double> adultAvgProperty;

        /// <summary>
        /// The <see cref="ChildAvg"/> property value holder.
        /// </summary>
        private Property<double> childAvgProperty;

        /// <summary>
        /// The <see cref="CustomAvg"/> property value holder.
        /// </summary>
        private Property<double> customAvgProperty;

        /// <summary>
        /// The <see cref="AsorbanceData"/> property value holder.
        /// </summary>
        private Property<string> asorbanceDataProperty;

        /// <summary>
        /// The <see cref="AsorbanceDatasP1"/> property value holder.
        /// </summary>
        private Property<List<double>> asorbanceDatasP1Property;

        /// <summary>
        /// The <see cref="AsorbanceDatasP2"/> property value holder.
        /// </summary>
        private Property<List<double>> asorbanceDatasP2Property;

        /// <summary>
        /// The <see cref="AsorbanceDatasP3"/> property value holder.
        /// </summary>
        private Property<List<double>> asorbanceDatasP3Property;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WBAsorbanceData"/> class.
        /// </summary>
        public WBAsorbanceData()
        {
            // A chooser with no source object supplies the initial values for a new, blank
            // instance.
            this.CtorHelper(new DelegateValueChooser<WBAsorbanceData>((WBAsorbanceData)null));
        }

        /// <summary>
        /// Copy constructor for WBAsorbanceData.
        /// </summary>
        /// <param name="other">
        /// The instance to copy.
        /// </param>
        /// <exception cref="ArgumentException">
        /// if other is null or has empty ID.
        /// </exception>
        public WBAsorbanceData(WBAsorbanceData other)
            : base(other)
        {
            // Throws when other is null; otherwise initial values are taken from other through the
            // chooser.
            this.CtorHelper(new DelegateValueChooser<WBAsorbanceData>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WBAsorbanceData"/> class.
        /// </summary>
        /// <param name="objectSource">
        /// Retrieves the objects for this instance.
        /// </param>
        public WBAsorbanceData(IObjectSource objectSource)
            : base(objectSource)
        {
            // Initial values are read from the stored data through a deserializing chooser.
            this.CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Description of the test type.
        /// </summary>
        public override string TestDescription
        {
            get
            {
                return Moniker;
            }
        }

        /// <summary>
        /// A value indicating whether the object is empty.
        /// </summary>
        public override bool IsEmpty { get; }

        /// <summary>
        /// Gets or sets the Pressure property value.
        /// </summary>
        public double Pressure
        {
            get => this.pressureProperty.Value;

            set => this.pressureProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the Adult Avg property value.
        /// </summary>
        public double AdultAvg
        {
            get => this.adultAvgProperty.Value;

            set => this.adultAvgProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the Child Avg property value.
        /// </summary>
        public double ChildAvg
        {
            get => this.childAvgProperty.Value;

            set => this.childAvgProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the Custom Avg property value.
        /// </summary>
        public double CustomAvg
        {
            get => this.customAvgProperty.Value;

            set => this.customAvgProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the AsorbanceData property value.
        /// </summary>
        public string AsorbanceData
        {
            get => this.asorbanceDataProperty.Value;

            set
            {
                this.asorbanceDataProperty.Value = value;
                // Setting the text rebuilds the three series right away, so they follow the latest
                // text whenever it holds a ';'.
                this.BuildPointLists();
            }
        }

        /// <summary>
        /// Gets or sets the AsorbanceDatasP1 property value.
        /// </summary>
        public List<double> AsorbanceDatasP1
        {
            get => this.asorbanceDatasP1Property.Value;

            set => this.asorbanceDatasP1Property.Value = value;
        }

        /// <summary>
        /// Gets or sets the AsorbanceDatasP2 property value.
        /// </summary>
        public List<double> AsorbanceDatasP2
        {
            get => this.asorbanceDatasP2Property.Value;

            set => this.asorbanceDatasP2Property.Value = value;
        }

        /// <summary>
        /// Gets or sets the AsorbanceDatasP3 property value.
        /// </summary>
        public List<double> AsorbanceDatasP3
        {
            get => this.asorbanceDatasP3Property.Value;

            set => this.asorbanceDatasP3Property.Value = value;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns a value indicating the other instance is of the same kind (not value but type and character) as this one.
        /// </summary>
        /// <param name="other">
        /// The other instance.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool IsSameKind(IKind other)
        {
            var otherObj = other as WBAsorbanceData;
            if (otherObj == null)
            {
                return false;
            }

            // The three series are compared element by element.
            // CustomAvg is not part of this comparison.
            return
                Equals(otherObj.Pressure, this.pressureProperty.Value) &&
                Equals(otherObj.AdultAvg, this.adultAvgProperty.Value) &&
                Equals(otherObj.ChildAvg, this.childAvgProperty.Value) &&
                Equals(otherObj.AsorbanceData, this.asorbanceDataProperty.Value) &&
                SeriesEqual(this.AsorbanceDatasP1, otherObj.AsorbanceDatasP1) &&
                SeriesEqual(this.AsorbanceDatasP2, otherObj.AsorbanceDatasP2) &&
                SeriesEqual(this.AsorbanceDatasP3, otherObj.AsorbanceDatasP3);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The construction properties of the instance.
        /// </summary>
        /// <param name="initialValueChooser">
        /// The value chooser used to acquiring the initial property values.
        /// </param>
        protected void CtorHelper(IValueChooser<WBAsorbanceData> initialValueChooser)
        {
            // Every property built by this factory reports changes through OnPropertyChangedEvent.
            this.propertyFactory =
                new PropertyFactory<WBAsorbanceData>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(
                PressurePropertyName,
                out this.pressureProperty,
                initialValueChooser.Choose(x => x.Pressure));

            this.propertyFactory.CreateProperty(
                AdultAvgPropertyName,
                out this.adultAvgProperty,
                initialValueChooser.Choose(x => x.AdultAvg));

            this.propertyFactory.CreateProperty(
                ChildAvgPropertyName,
                out this.childAvgProperty,
                initialValueChooser.Choose(x => x.ChildAvg));

            this.propertyFactory.CreateProperty(
                CustomAvgPropertyName,
                out this.customAvgProperty,
                initialValueChooser.Choose(x => x.CustomAvg));

            this.propertyFactory.CreateProperty(
                AsorbanceDataPropertyName,
                out this.asorbanceDataProperty,
                initialValueChooser.Choose(x => x.AsorbanceData));

            // The series start as new empty lists instead of values from the chooser, so a copy or
            // a deserialized instance gets its own lists, filled only by the BuildPointLists call
            // below.
            this.propertyFactory.CreateProperty(
                AsorbanceDatasP1PropertyName,
                out this.asorbanceDatasP1Property,
                new List<double>());

            this.propertyFactory.CreateProperty(
                AsorbanceDatasP2PropertyName,
                out this.asorbanceDatasP2Property,
                new List<double>());

            this.propertyFactory.CreateProperty(
                AsorbanceDatasP3PropertyName,
                out this.asorbanceDatasP3Property,
                new List<double>());

            // Must run after every property exists, since parsing reads the text property and
            // fills the three list properties.
            this.BuildPointLists();
        }

        private static string GetPropertyName(Expression<Func<WBAsorbanceData, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private static bool SeriesEqual(List<double> first, List<double> second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            return first != null && second != null && first.SequenceEqual(second);
        }

        /// <summary>
        /// Parses AsorbanceData as points separated by ';', each point a comma list whose first
        /// three fields go to P1, P2 and P3 in order. Example: "1,2.5,3;4,5,6;" gives P1 [1,4], P2
        /// [2.5,5], P3 [3,6]; the trailing empty segment is dropped.
        /// </summary>
        private void BuildPointLists()
        {
            if (this.asorbanceDataProperty.Value == null)
            {
                return;
            }

            // Text without any ';' leaves the three lists untouched, so a single point with no
            // separator is never parsed and earlier contents stay.
            if (!this.asorbanceDataProperty.Value.Contains(";"))
            {
                return;
            }

            var pointStrings = new List<string>();
            var idArray = this.asorbanceDataProperty.Value.Split(';').ToList();
            foreach (var item in idArray)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    pointStrings.Add(item);
                }
            }

            // The lists are cleared only after the guards pass, so null or separator-free text
            // keeps the previous series rather than emptying them.
            this.asorbanceDatasP1Property.Value.Clear();
            this.asorbanceDatasP2Property.Value.Clear();
            this.asorbanceDatasP3Property.Value.Clear();

            foreach (var point in pointStrings)
            {
                var array = point.Split(',').ToList();
                // Fields past the third are ignored, and a point with fewer than three fields adds
                // to fewer lists, so P1, P2 and P3 can end up with different lengths.
                for (var i = 0; i < array.Count; i++)
                {
                    if (i == 0)
                    {
                        // Invariant culture means '.' is always the decimal mark, which is why ','
                        // can serve as the field separator; a non-numeric field throws
                        // FormatException and leaves the lists partly filled.
                        var val = Convert.ToDouble(array[i], CultureInfo.InvariantCulture);
                        this.asorbanceDatasP1Property.Value.Add(val);
                    }

                    if (i == 1)
                    {
                        var val = Convert.ToDouble(array[i], CultureInfo.InvariantCulture);
                        this.asorbanceDatasP2Property.Value.Add(val);
                    }

                    if (i == 2)
                    {
                        var val = Convert.ToDouble(array[i], CultureInfo.InvariantCulture);
                        this.asorbanceDatasP3Property.Value.Add(val);
                    }
                }
            }
        }


        /// <summary>
        /// Make a copy of this instance.
        /// </summary>
        /// <returns>
        /// A copy of this instance.
        /// </returns>
        public override ITest Clone()
        {
            // Copies through the copy constructor, so the series are re-parsed from the copied
            // text rather than shared.
            return new WBAsorbanceData(this);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified <see cref="object"/> is equal to the current <see cref="object"/>; otherwise, false.
        /// </returns>
        /// <param name="obj">
        /// The <see cref="object"/> to compare with the current <see cref="object"/>.
        /// </param>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as WBAsorbanceData;
            // Equality combines the base comparison with the property factory's, so every property
            // this factory holds takes part.
            return ReferenceEquals(null, other) == false && base.Equals(obj) && this.propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Get the hash of this instance.
        /// </summary>
        /// <returns>
        /// The instance's hash.
        /// </returns>
        public override int GetHashCode()
        {
            // Built from the same two parts as Equals so equal instances give equal hashes.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), this.propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Serialize this instance.
        /// </summary>
        /// <param name="serializer">
        /// The instance to serialize this instance to.
        /// </param>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            foreach (var property in this.propertyFactory.Properties)
            {
                // The three series are left out of the saved data because they are rebuilt from
                // AsorbanceData on load.
                if (!(property.Name == AsorbanceDatasP1PropertyName || property.Name == AsorbanceDatasP2PropertyName || property.Name == AsorbanceDatasP3PropertyName))
                {
                    property.Serialize(serializer);
                }
            }

            // The name and version tag are written after the properties; CreateValueChooser
            // accepts only this exact version.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        private static DeserializerValueChooser<WBAsorbanceData> CreateValueChooser(IObjectSource objectSource)
        {
            string version;
            objectSource.Choose("Version", out version);

            // Any version other than the current one is rejected as newer data, including a
            // missing version.
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<WBAsorbanceData>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        /// <summary>
        /// Dispose of any disposable instances.
        /// </summary>
        public override void Dispose()
        {
            // Disposes the property factory, which holds every property of this instance.
            this.propertyFactory.Dispose();
        }

        #endregion

    }
}
