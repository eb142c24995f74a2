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
    /// A calculated latency is one of the final data points create by the latency detection algorithm.
    /// given times are only calculated within a range the calculated latency is invalid (IsValid is a <code>false</code>)
    /// Several big differences occur:
    /// <list type="">
    /// <item><description>a calculated latency result contains time in ms instead of X and Y values.</description></item>
    /// <item><description>has only one time getter/setter attached to it</description></item>
    /// <item><description>has a list of other <see cref="LatencyResult" /></description></item>
    /// </list>
    /// </summary>
    [UsedImplicitly]
    public class CalculatedLatencyResult : ICalcuatedLatencyResult, ISerializable
    {
        #region Property Name Fetching

        // ReSharper disable InconsistentNaming
        private static readonly string IsValidPropertyName =
            TypeUtil.GetPropertyName<CalculatedLatencyResult>(x => x.IsValid);

        /// <summary>
        /// These names are resolved once per type and are used as the keys for the stored
        /// properties. Changing one changes the key that is written, so data saved earlier will no
        /// longer match it.
        /// </summary>
        private static readonly string LabelPropertyName =
            TypeUtil.GetPropertyName<CalculatedLatencyResult>(x => x.Label);

        private static readonly string TimePropertyName =
            TypeUtil.GetPropertyName<CalculatedLatencyResult>(x => x.Time);

        private static readonly string TimeFromPropertyName =
            TypeUtil.GetPropertyName<CalculatedLatencyResult>(x => x.TimeFrom);

        private static readonly string CalculatedLatencyArgumentsPropertyName =
            TypeUtil.GetPropertyName<CalculatedLatencyResult>(x => x.CalculatedLatencyArguments);
        // ReSharper restore InconsistentNaming

        #endregion Property Name Fetching

        #region Fields

        private PropertyFactory<CalculatedLatencyResult> propertyFactory;

        private Property<bool> isValidProperty;
        private Property<LatencyLabel> labelProperty;
        private Property<int> timeProperty;
        private Property<string> timeFromProperty;
        private Property<List<LatencyArgument>> calculatedLatencyArgumentsProperty;

        #endregion Fields

        #region Moniker

        /// <summary>
        /// The moniker for this calculated latency result.
        /// This is used by the serialization processes for persistence.
        /// </summary>
        public const string Moniker = "CalculatedLatencyResult";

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

        /// <summary>
        /// Latency Results for each <see cref="StimulusEvent"/>
        /// </summary>
        /// <value>
        /// The latency result arguments.
        /// </value>
        public IEnumerable<LatencyArgument> CalculatedLatencyArguments
        {
            get { return this.calculatedLatencyArgumentsProperty.Value; }
            // The incoming sequence is materialised with ToList so the stored list does not follow
            // later changes to a lazy query, and so it matches the List type of the backing
            // property. A null value stays null rather than becoming an empty list.
            set { this.calculatedLatencyArgumentsProperty.Value = value?.ToList(); }
        }

        /// <summary>
        /// Gets or sets the time from.
        /// </summary>
        /// <value>
        /// The time from.
        /// </value>
        public string TimeFrom
        {
            get { return this.timeFromProperty.Value; }
            set { this.timeFromProperty.Value = value; }
        }

        #endregion Value holders

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculatedLatencyResult" /> class.
        /// </summary>
        [UsedImplicitly]
        public CalculatedLatencyResult()
        {
            // A chooser built on null gives every property whatever default the chooser supplies
            // for a missing source, so a parameterless instance has no label, time or arguments
            // set by this class.
            this.CtorHelper(new DelegateValueChooser<ICalcuatedLatencyResult>(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculatedLatencyResult" /> class.
        /// </summary>
        /// <param name="label">The label.</param>
        public CalculatedLatencyResult(LatencyLabel label)
            : this(label, Int32.MinValue, string.Empty, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculatedLatencyResult" /> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="calculatedLatencyArgs">The calculated latency arguments.</param>
        public CalculatedLatencyResult(LatencyLabel label, [CanBeNull] List<LatencyArgument> calculatedLatencyArgs = null)
            : this(label, Int32.MinValue, string.Empty, calculatedLatencyArgs)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculatedLatencyResult" /> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="time">The time.</param>
        /// <param name="timeFrom">The time from.</param>
        /// <param name="calculatedLatencyArgs">The calculated latency arguments.</param>
        public CalculatedLatencyResult([NotNull] LatencyLabel label,
                                       int time,
                                       [NotNull] string timeFrom,
                                       [CanBeNull] List<LatencyArgument> calculatedLatencyArgs = null)
        {
            var initializer = new Initializer
                              {
                                  Label = label,
                                  Time = time,
                                  TimeFrom = timeFrom,
                                  IsValid = !Equals(time, Int32.MinValue),
                                  CalculatedLatencyArguments = calculatedLatencyArgs
                              };

            // The initializer is wrapped as an ICalcuatedLatencyResult so that the same CtorHelper
            // path serves plain construction, copying and deserialisation.
            this.CtorHelper(new DelegateValueChooser<ICalcuatedLatencyResult>(initializer));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculatedLatencyResult" /> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public CalculatedLatencyResult([NotNull] CalculatedLatencyResult other)
        {
            // Copying reads each value through the other instance's public getters. The argument
            // list is shared rather than re-copied unless the property layer copies it.
            this.CtorHelper(new DelegateValueChooser<ICalcuatedLatencyResult>(other));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculatedLatencyResult" /> class.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        public CalculatedLatencyResult([NotNull] IObjectSource objectSource)
        {
            // The source is checked before it reaches the deserialiser, so a null source fails at
            // this point and not partway through property creation.
            this.CtorHelper(new DeserializerValueChooser<ICalcuatedLatencyResult>(objectSource.VerifyMandatoryArgument(nameof(objectSource))));
        }

        /// <summary>
        /// Do all of the common work for the CTORs
        /// </summary>
        /// <param name="valueChooser">The value chooser.</param>
        private void CtorHelper(IValueChooser<ICalcuatedLatencyResult> valueChooser)
        {
            // Create the factory and register it
            this.propertyFactory = new PropertyFactory<CalculatedLatencyResult>();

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

            // Property for calculated latency arguments list
            this.propertyFactory.CreateProperty(CalculatedLatencyArgumentsPropertyName,
                                                out this.calculatedLatencyArgumentsProperty,
                                                valueChooser.Choose(x => x.CalculatedLatencyArguments));
        }

        #endregion Constructors

        #region ISerializable Members

        /// <summary>
        /// Serializes to this entity on the given <see cref="ISerializer" />.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public void Serialize([NotNull] ISerializer serializer)
        {
            // A null serializer asserts in debug builds, and release builds return without writing
            // anything.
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
            // The hash is delegated to the same factory that Equals compares, which keeps equal
            // instances hashing alike. The properties are mutable, so changing a value while the
            // instance is in a hashed collection makes it unfindable.
            return this.propertyFactory.GetHashCode();
        }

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

            var other = obj as CalculatedLatencyResult;

            // Matching is by exact class through "as", and then value by value through the
            // factories. A null, or an object of another type, gives false.
            return other != null
                   && this.propertyFactory.Equals(other.propertyFactory);
        }

        #endregion Object Overrides

        /// <summary>
        /// A helper class for initialization.
        /// </summary>
        private class Initializer : ICalcuatedLatencyResult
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
            public string TimeFrom { get; set; }

            /// <summary>
            /// Latency Results for each <see cref="StimulusEvent"/>
            /// </summary>
            /// <value>
            /// The latency result arguments.
            /// </value>
            public IEnumerable<LatencyArgument> CalculatedLatencyArguments { get; set; }
        }
    }
}
