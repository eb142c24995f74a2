using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// A latency result is one of the final data points create by the latency detection algorithm.
    /// given times are only calculated within a range the latency is invalid (IsValid is a <code>false</code>) 
    /// A latency result contains an X time value and a Y amplitude value.
    /// </summary>
    [UsedImplicitly]
    public class LatencyResult : ILatencyResult, ISerializable
    {
        // ReSharper disable InconsistentNaming
        private static readonly string LabelPropertyName = TypeUtil.GetPropertyName<LatencyResult>(x => x.Label);

        /// <summary>
        /// These names are taken from the lambdas once and are used as the stored keys. Renaming a
        /// property therefore changes the key that is persisted.
        /// </summary>
        private static readonly string TimePropertyName = TypeUtil.GetPropertyName<LatencyResult>(x => x.Time);

        private static readonly string TimeFromPropertyName = TypeUtil.GetPropertyName<LatencyResult>(x => x.TimeFrom);

        private static readonly string PercentOfMaxPropertyName =
            TypeUtil.GetPropertyName<LatencyResult>(x => x.PercentOfMax);

        private static readonly string XValuePropertyName = TypeUtil.GetPropertyName<LatencyResult>(x => x.XValue);

        private static readonly string YValuePropertyName = TypeUtil.GetPropertyName<LatencyResult>(x => x.YValue);

        private static readonly string IsValidPropertyName = TypeUtil.GetPropertyName<LatencyResult>(x => x.IsValid);

        private static readonly string LatencyResultArgumentsPropertyName =
            TypeUtil.GetPropertyName<LatencyResult>(x => x.LatencyResultArguments);

        private static readonly string PointTypePropertyName =
            TypeUtil.GetPropertyName<LatencyResult>(x => x.PointType);

        // ReSharper restore InconsistentNaming

        #region Fields

        private Property<LatencyLabel> labelProperty;

        private Property<int> timeProperty;

        /// <summary>
        /// TimeFrom here holds a StimulusEvent, whereas CalculatedLatencyResult keeps TimeFrom as a
        /// string. The two classes therefore do not share this field's type.
        /// </summary>
        private Property<StimulusEvent> timeFromProperty;

        private Property<string> percentOfMaxProperty;

        private Property<Millisecond> xValueProperty;

        private Property<double> yValueProperty;

        private Property<bool> isValidProperty;

        private Property<List<LatencyArgument>> latencyResultArgumentsProperty;

        private Property<string> pointTypeProperty;

        private PropertyFactory<LatencyResult> propertyFactory;

        #endregion Fields

        #region Moniker

        /// <summary>
        /// The moniker for this latency result.
        /// This is used by the serialization processes for persistence.
        /// </summary>
        public const string Moniker = "LatencyResult";

        /// <summary>
        /// The version which is saved and retrieved in the serialization routines
        /// </summary>
        private const string VersionValue = "1.1";

        #endregion Moniker

        #region Value holders

        /// <summary>
        /// The label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public LatencyLabel Label
        {
            get { return this.labelProperty.Value; }
            set { this.labelProperty.Value = value; }
        }

        /// <summary>
        /// The time
        /// </summary>
        /// <value>
        /// The time.
        /// </value>
        public int Time
        {
            get { return this.timeProperty.Value; }
            set { this.timeProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the time from.
        /// </summary>
        /// <value>
        /// The time from.
        /// </value>
        public StimulusEvent TimeFrom
        {
            get { return this.timeFromProperty.Value; }
            set { this.timeFromProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the percent of max.
        /// </summary>
        /// <value>
        /// The percent of max.
        /// </value>
        public string PercentOfMax
        {
            get { return this.percentOfMaxProperty.Value; }
            set { this.percentOfMaxProperty.Value = value; }
        }

        /// <summary>
        /// determines the X Time value coordinate
        /// </summary>
        /// <value>
        /// The x value.
        /// </value>
        public Millisecond XValue
        {
            get { return this.xValueProperty.Value; }
            set { this.xValueProperty.Value = value; }
        }

        /// <summary>
        /// determines the Y amplitude value coordinate
        /// </summary>
        /// <value>
        /// The y value.
        /// </value>
        public double YValue
        {
            get { return this.yValueProperty.Value; }

            set { this.yValueProperty.Value = value; }
        }

        /// <summary>
        /// Latency Results for each <see cref="StimulusEvent"/>
        /// </summary>
        /// <value>
        /// The latency result arguments.
        /// </value>
        public IEnumerable<LatencyArgument> LatencyResultArguments
        {
            get { return this.latencyResultArgumentsProperty.Value; }
            // The value is copied into a List through ToList, which keeps later changes to the
            // source sequence out of the stored value. Null is stored as null.
            set { this.latencyResultArgumentsProperty.Value = value?.ToList(); }
        }

        /// <summary>
        /// Gets or sets the type of the point in the waveform.
        /// </summary>
        /// <value>
        /// The type of the point.
        /// </value>
        public string PointType
        {
            get { return this.pointTypeProperty.Value; }
            set { this.pointTypeProperty.Value = value; }
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get { return this.isValidProperty.Value; }
            set { this.isValidProperty.Value = value; }
        }

        #endregion Value holders

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LatencyResult" /> class.
        /// </summary>
        [UsedImplicitly]
        public LatencyResult()
        {
            // With a null source, each property takes the chooser's default, and nothing in this
            // class marks the instance as invalid.
            this.CtorHelper(new DelegateValueChooser<ILatencyResult>(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LatencyResult" /> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="timeFrom">The time from.</param>
        /// <param name="percentOfMax">The percent of max.</param>
        /// <param name="latencyResultArgs">The latency result arguments.</param>
        public LatencyResult(LatencyLabel label,
                             StimulusEvent timeFrom,
                             string percentOfMax,
                             [CanBeNull] List<LatencyArgument> latencyResultArgs = null)
            : this(label,
                   Int32.MinValue,
                   timeFrom,
                   percentOfMax,
                   latencyResultArgs,
                   null,
                   double.NaN)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LatencyResult" /> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="time">The time.</param>
        /// <param name="timeFrom">The time from.</param>
        /// <param name="percentOfMax">The percent of max.</param>
        /// <param name="latencyResultArgs">The latency result arguments.</param>
        /// <param name="xVal">The x value.</param>
        /// <param name="yVal">The y value.</param>
        public LatencyResult([NotNull] LatencyLabel label,
                             int time,
                             [NotNull] StimulusEvent timeFrom,
                             [NotNull] string percentOfMax,
                             [CanBeNull] List<LatencyArgument> latencyResultArgs = null,
                             Millisecond xVal = null,
                             double yVal = double.NaN)
        {
            // PointType is not set here, so it keeps the value the chooser gives for an unset
            // property. Only a copy, deserialisation or the setter fills it in.
            Initializer initializer = new Initializer
                            {
                                Label = label,
                                Time = time,
                                TimeFrom = timeFrom,
                                PercentOfMax = percentOfMax,
                                XValue = xVal ?? new Millisecond(int.MinValue),
                                YValue = yVal,
                                IsValid = !Equals(time, Int32.MinValue),
                                LatencyResultArguments = latencyResultArgs
                            };

            this.CtorHelper(new DelegateValueChooser<ILatencyResult>(initializer));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LatencyResult" /> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public LatencyResult([NotNull] LatencyResult other)
        {
            // The copy reads through the other instance's getters, so each property of that
            // instance must already be created. The argument list reference is passed on as it
            // stands.
            this.CtorHelper(new DelegateValueChooser<ILatencyResult>(other));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LatencyResult" /> class.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        public LatencyResult([NotNull] IObjectSource objectSource)
        {
            // A null source is rejected here, before any property is created from it.
            this.CtorHelper(new DeserializerValueChooser<ILatencyResult>(objectSource.VerifyMandatoryArgument(nameof(objectSource))));
        }

        /// <summary>
        /// Do all of the common work for the CTORs
        /// </summary>
        /// <param name="valueChooser">The value chooser.</param>
        private void CtorHelper(IValueChooser<ILatencyResult> valueChooser)
        {
            // Create the factory and register it
            this.propertyFactory = this.propertyFactory = new PropertyFactory<LatencyResult>();

            // Property for IsValid
            this.propertyFactory.CreateProperty(IsValidPropertyName,
                                                out this.isValidProperty,
                                                valueChooser.Choose(x => x.IsValid));

            // Property for label
            this.propertyFactory.CreateProperty(LabelPropertyName,
                                                out this.labelProperty,
                                                valueChooser.Choose(x => x.Label));

            // Property for time
            this.propertyFactory.CreateProperty(TimePropertyName,
                                                out this.timeProperty,
                                                valueChooser.Choose(x => x.Time));

            // Property for time from
            this.propertyFactory.CreateProperty(TimeFromPropertyName,
                                                out this.timeFromProperty,
                                                valueChooser.Choose(x => x.TimeFrom));

            // Property for X Value
            this.propertyFactory.CreateProperty(XValuePropertyName,
                                                out this.xValueProperty,
                                                valueChooser.Choose(x => x.XValue));

            // Property for Y Value
            this.propertyFactory.CreateProperty(YValuePropertyName,
                                                out this.yValueProperty,
                                                valueChooser.Choose(x => x.YValue));

            // Property for percent of max
            this.propertyFactory.CreateProperty(PercentOfMaxPropertyName,
                                                out this.percentOfMaxProperty,
                                                valueChooser.Choose(x => x.PercentOfMax));

            // Property for latency result arguments list
            this.propertyFactory.CreateProperty(LatencyResultArgumentsPropertyName,
                                                out this.latencyResultArgumentsProperty,
                                                valueChooser.Choose(x => x.LatencyResultArguments));

            // Property for Point Type
            this.propertyFactory.CreateProperty(PointTypePropertyName,
                                                out this.pointTypeProperty,
                                                valueChooser.Choose(x => x.PointType));
        }

        #endregion Constructors

        #region ISerializable Members

        /// <summary>
        /// Serializes to this entity on the given <see cref="ISerializer" />.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public void Serialize([NotNull] ISerializer serializer)
        {
            // A null serializer asserts in debug builds and quietly writes nothing in release
            // builds.
            Debug.Assert(serializer != null, "serializer != null");
            if (serializer == null)
            {
                return;
            }

            // Do the serialization
            this.propertyFactory.Serialize(serializer);

            // The name is the moniker. This is important since the de-serialization relies on it.
            serializer.Name = Moniker;

            // Tag our version to the stream
            serializer.WriteVersion(VersionValue);
        }

        #endregion ISerializable Members

        #region Object Overrides

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />,
        /// is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" />
        /// to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" />
        /// is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
            return true;
            }

            var other = obj as LatencyResult;

            // Only another LatencyResult can be equal. Two instances with the same values compare
            // equal even when they are different references, and null gives false.
            return other != null
                && this.propertyFactory.Equals(other.propertyFactory);
        }
        #endregion Object Overrides

        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        /// <returns>
        /// A string that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.propertyFactory.ToString();
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            // This stays consistent with Equals because both use the factory. Because the values
            // can be changed, the hash can shift while the instance is held in a set or
            // dictionary.
            return this.propertyFactory.GetHashCode();
        }

        /// <summary>
        /// A helper class for initialization.
        /// </summary>
        private class Initializer : ILatencyResult
        {
            /// <summary>
            /// The label.
            /// </summary>
            /// <value>
            /// The label.
            /// </value>
            public LatencyLabel Label { get; set; }

            /// <summary>
            /// The time
            /// </summary>
            /// <value>
            /// The time.
            /// </value>
            public int Time { get; set; }

            /// <summary>
            /// Determines whether this instance is valid.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
            /// </value>
            public bool IsValid { get; set; }

            /// <summary>
            /// Gets or sets the time from.
            /// </summary>
            /// <value>
            /// The time from.
            /// </value>
            public StimulusEvent TimeFrom { get; set; }

            /// <summary>
            /// Gets or sets the percent of max.
            /// </summary>
            /// <value>
            /// The percent of max.
            /// </value>
            public string PercentOfMax { get; set; }

            /// <summary>
            /// determines the X Time value coordinate
            /// </summary>
            /// <value>
            /// The x value.
            /// </value>
            public Millisecond XValue { get; set; }

            /// <summary>
            /// determines the Y amplitude value coordinate
            /// </summary>
            /// <value>
            /// The y value.
            /// </value>
            public double YValue { get; set; }

            /// <summary>
            /// Latency Results for each <see cref="StimulusEvent"/>
            /// </summary>
            /// <value>
            /// The latency result arguments.
            /// </value>
            public IEnumerable<LatencyArgument> LatencyResultArguments { get; set; }

            /// <summary>
            /// Gets or sets the type of the point in the waveform.
            /// </summary>
            /// <value>
            /// The type of the point.
            /// </value>
            public string PointType { get; set; }
        }
    }
}
