using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    ///     Describes a reflex tympanometry measurement: its stimulus settings, its xy pairs and its traces.
    /// </summary>
    public abstract class ReflexTympanometry : Tympanometry
    {
        #region Private Fields

        // This is the property factory over all the properties in this class. For properties in the base
        // class, the base class has its own property factory.
        private PropertyFactory<ReflexTympanometry> propertyFactory;

        // Tympanometry properties
        private Property<OnOff> autoSequenceProperty;
        private Property<Millisecond> timebaseProperty;

        // Reflex properties
        private Property<Millisecond> cursorXValueProperty;
        private Property<double?> cursorYProperty;
        private Property<AdmittanceStatus> admittanceProperty;
        private Property<StimulusEarStatus> stimulusStatusEarProperty;
        private Property<Millisecond> onDurationProperty;
        private Property<Stimulus> activatorProperty;
        private Property<double> clickRateProperty;
        private Property<Pressure> pressureProperty;
        private Property<IntensityUnit> intensityUnitProperty;
        private Property<List<XyPair>> xyPairsProperty;
        private Property<List<Trace>> tracesProperty;
        private Property<bool> invertedProperty;
        private Property<ReflexTestResults> reflexResultProperty;
        private Property<ContralateralEarSide> contralateralEarSideProperty;

        private List<XyPair> xyPairs;
        private List<Trace> traces;

        // List of property(names) which identify the "kind" of instance created. This information
        // is used in IsSameKind() to figure out if two instances of this class are of the same "kind"
        private List<IModelProperty> kindProperties;

        #endregion

        #region Primary Property Names

        /// <summary>
        ///     A constant represting the AutoSequence property's name.
        /// </summary>
        public static readonly string AutoSequencePropertyName = GetPropertyName(x => x.AutoSequence);

        /// <summary>
        ///     A constant represting the Timebase property's name.
        /// </summary>
        public static readonly string TimebasePropertyName = GetPropertyName(x => x.Timebase);

        /// <summary>
        ///     A constant represting the CursorXValue property's name.
        /// </summary>
        public static readonly string CursorXValuePropertyName = GetPropertyName(x => x.CursorXValue);

        /// <summary>
        ///     A constant represting the CursorY property's name.
        /// </summary>
        public static readonly string CursorYPropertyName = GetPropertyName(x => x.CursorY);

        /// <summary>
        ///     A constant represting the AdmittanceStatus property's name.
        /// </summary>
        public static readonly string AdmittancePropertyName = GetPropertyName(x => x.AdmittanceStatus);

        /// <summary>
        ///     A constant represting the StimulusEarStatus property's name.
        /// </summary>
        public static readonly string StimulusStatusEarPropertyName = GetPropertyName(x => x.StimulusEarStatus);

        /// <summary>
        ///     A constant represting the OnDuration property's name.
        /// </summary>
        public static readonly string OnDurationPropertyName = GetPropertyName(x => x.OnDuration);

        /// <summary>
        ///     A constant represting the Activator property's name.
        /// </summary>
        public static readonly string ActivatorPropertyName = GetPropertyName(x => x.Activator);

        /// <summary>
        ///     A constant represting the ClickRate property's name.
        /// </summary>
        public static readonly string ClickRatePropertyName = GetPropertyName(x => x.ClickRate);

        /// <summary>
        ///     A constant represting the Pressure property's name.
        /// </summary>
        public static readonly string PressurePropertyName = GetPropertyName(x => x.Pressure);

        /// <summary>
        ///     A constant represting the IntensityUnit property's name.
        /// </summary>
        public static readonly string IntensityUnitPropertyName = GetPropertyName(x => x.IntensityUnit);

        /// <summary>
        ///     A constant represting the XyPairs property's name.
        /// </summary>
        public static readonly string XyPairsPropertyName = GetPropertyName(x => x.XyPairs);

        /// <summary>
        ///     A constant represting the Traces property's name.
        /// </summary>
        public static readonly string TracesPropertyName = GetPropertyName(x => x.Traces);

        /// <summary>
        ///     A constant represting the reflexResult property's name.
        /// </summary>
        public static readonly string ReflexResultPropertyName = GetPropertyName(x => x.ReflexResult);

        /// <summary>
        ///     A constant represting the SelectedTrace property's name.
        /// </summary>
        public static readonly string SelectedTracePropertyName = GetPropertyName(x => x.SelectedTrace);

        /// <summary>
        ///     A constant represting the SelectedAmplitude property's name.
        /// </summary>
        public static readonly string SelectedAmplitudePropertyName = GetPropertyName(x => x.SelectedAmplitude);

        /// <summary>
        ///     A constant represting the Inverted property's name.
        /// </summary>
        public static readonly string InvertedPropertyName = GetPropertyName(x => x.Inverted);

        /// <summary>
        ///     A constant representing the ContralateralEarSide property's name.
        /// </summary>
        public static readonly string ContralateralEarSidePropertyName =
            GetPropertyName(x => x.ContralateralEarSide);

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the AutoSequence.
        /// </summary>
        /// <value>
        ///     The AutoSequence.
        /// </value>
        public OnOff AutoSequence
        {
            get => autoSequenceProperty.Value;
            set => autoSequenceProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the timebase.
        /// </summary>
        /// <value>
        ///     The timebase.
        /// </value>
        public Millisecond Timebase
        {
            get => timebaseProperty.Value;
            set => timebaseProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the cursor x value.
        /// </summary>
        /// <value>
        ///     The cursor x value.
        /// </value>
        public Millisecond CursorXValue
        {
            get => cursorXValueProperty.Value;
            set => cursorXValueProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the cursor y.
        /// </summary>
        /// <value>
        ///     The cursor y.
        /// </value>
        public double? CursorY
        {
            get => cursorYProperty.Value;
            set => cursorYProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the admittance status.
        /// </summary>
        /// <value>
        ///     The admittance status.
        /// </value>
        public AdmittanceStatus AdmittanceStatus
        {
            get => admittanceProperty.Value;
            set => admittanceProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the stimulus ear status.
        /// </summary>
        /// <value>
        ///     The stimulus ear status.
        /// </value>
        public StimulusEarStatus StimulusEarStatus
        {
            get => stimulusStatusEarProperty.Value;
            set => stimulusStatusEarProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the on duration.
        /// </summary>
        /// <value>
        ///     The on duration.
        /// </value>
        public Millisecond OnDuration
        {
            get => onDurationProperty.Value;
            set => onDurationProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the activator.
        /// </summary>
        /// <value>
        ///     The activator.
        /// </value>
        public Stimulus Activator
        {
            get => activatorProperty.Value;
            set => activatorProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the rate of the click.
        /// </summary>
        /// <value>
        ///     The rate of the click.
        /// </value>
        public double ClickRate
        {
            get => clickRateProperty.Value;
            set => clickRateProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the pressure.
        /// </summary>
        /// <value>
        ///     The pressure.
        /// </value>
        public Pressure Pressure
        {
            get => pressureProperty.Value;
            set => pressureProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the intensity unit.
        /// </summary>
        /// <value>
        ///     The intensity unit.
        /// </value>
        public IntensityUnit IntensityUnit
        {
            get => intensityUnitProperty.Value;
            set => intensityUnitProperty.Value = value;
        }

        /// <summary>
        ///     The points defining x and y (not the traces).
        /// </summary>
        public IEnumerable<XyPair> XyPairs => xyPairsProperty.Value;

        /// <summary>
        ///     Gets the list of traces.
        /// </summary>
        /// <value>
        ///     The traces.
        /// </value>
        public IEnumerable<Trace> Traces => tracesProperty.Value;

        /// <summary>
        ///     Gets a value indicating which trace is the selected trace.
        /// </summary>
        /// <value>
        ///     The selected trace.
        /// </value>
        public abstract Trace SelectedTrace { get; protected set; }

        /// <summary>
        ///     Gets a value indicating the selected amplitude in an absolute unit.
        /// </summary>
        public abstract double? SelectedAmplitude { get; protected set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the trace is inverted.
        /// </summary>
        public bool Inverted
        {
            get => invertedProperty.Value;
            set => invertedProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the value of the reflex result.
        /// </summary>
        /// <value>
        ///     ReflexResult.
        /// </value>
        public ReflexTestResults ReflexResult
        {
            get => reflexResultProperty.Value;
            set => reflexResultProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the contralateral ear side.
        /// </summary>
        /// <value>The side of the contralateral ear.</value>
        public ContralateralEarSide ContralateralEarSide
        {
            get => contralateralEarSideProperty.Value;
            set => contralateralEarSideProperty.Value = value;
        }

        #endregion

        #region Ctors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReflexTympanometry" /> class.
        /// </summary>
        protected ReflexTympanometry()
        {
            // A chooser built on a null instance is used for a fresh object, so the defaults below
            // decide any value it leaves null.
            CtorHelper(new DelegateValueChooser<ReflexTympanometry>(null));
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReflexTympanometry" /> class.
        /// </summary>
        /// <remarks>
        ///     This ctor is used for cloning the class.
        /// </remarks>
        /// <param name="other">The other.</param>
        protected ReflexTympanometry(ReflexTympanometry other)
            : base(other)
        {
            // The other instance is checked before the chooser is built, and the base copy runs
            // first, so base properties exist before this class creates its own.
            CtorHelper(new DelegateValueChooser<ReflexTympanometry>(other.VerifyMandatoryArgument(nameof(other))));
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReflexTympanometry" /> class that was previously serialized by
        ///     deserializing the
        ///     specified object source
        /// </summary>
        /// <remarks>
        ///     This function is used for deserialization.
        /// </remarks>
        /// <param name="objectSource">The object source.</param>
        protected ReflexTympanometry(IObjectSource objectSource)
            : base(objectSource)
        {
            // Values for this class are read from the same object source the base constructor has
            // already read, through a chooser that looks them up by property name.
            CtorHelper(new DeserializerValueChooser<ReflexTympanometry>(objectSource.VerifyMandatoryArgument(nameof(objectSource))));
        }

        /// <summary>
        ///     Creates all properties that this class hold.
        /// </summary>
        /// <param name="initialValueChooser">Select the initial value that should be use for the specified property.</param>
        protected void CtorHelper(IValueChooser<ReflexTympanometry> initialValueChooser)
        {
            //Create all the properties this class will hold using the specified initial value chooser
            propertyFactory = new PropertyFactory<ReflexTympanometry>(OnPropertyChangedEvent);
            // Each property is registered under the matching name constant, and those names are
            // what serialization and the chooser use, so a property renamed here must keep its
            // constant in step.
            propertyFactory.CreateProperty(AutoSequencePropertyName, out autoSequenceProperty, initialValueChooser.Choose(x => x.AutoSequence));
            propertyFactory.CreateProperty(TimebasePropertyName, out timebaseProperty, initialValueChooser.Choose(x => x.Timebase));
            propertyFactory.CreateProperty(CursorXValuePropertyName, out cursorXValueProperty, initialValueChooser.Choose(x => x.CursorXValue));
            propertyFactory.CreateProperty(CursorYPropertyName, out cursorYProperty, initialValueChooser.Choose(x => x.CursorY));
            propertyFactory.CreateProperty(AdmittancePropertyName, out admittanceProperty, initialValueChooser.Choose(x => x.AdmittanceStatus));
            propertyFactory.CreateProperty(StimulusStatusEarPropertyName, out stimulusStatusEarProperty, initialValueChooser.Choose(x => x.StimulusEarStatus));
            propertyFactory.CreateProperty(OnDurationPropertyName, out onDurationProperty, initialValueChooser.Choose(x => x.OnDuration));
            propertyFactory.CreateProperty(ActivatorPropertyName, out activatorProperty, initialValueChooser.Choose(x => x.Activator));
            propertyFactory.CreateProperty(ClickRatePropertyName, out clickRateProperty, initialValueChooser.Choose(x => x.ClickRate));
            propertyFactory.CreateProperty(PressurePropertyName, out pressureProperty, initialValueChooser.Choose(x => x.Pressure));
            propertyFactory.CreateProperty(IntensityUnitPropertyName, out intensityUnitProperty, initialValueChooser.Choose(x => x.IntensityUnit));
            propertyFactory.CreateProperty(XyPairsPropertyName, out xyPairsProperty, initialValueChooser.Choose(x => x.XyPairs));
            propertyFactory.CreateProperty(TracesPropertyName, out tracesProperty, initialValueChooser.Choose(x => x.Traces));
            propertyFactory.CreateProperty(InvertedPropertyName, out invertedProperty, initialValueChooser.Choose(x => x.Inverted));
            propertyFactory.CreateProperty(ReflexResultPropertyName, out reflexResultProperty, initialValueChooser.Choose(x => x.ReflexResult));
            propertyFactory.CreateProperty(ContralateralEarSidePropertyName, out contralateralEarSideProperty, initialValueChooser.Choose(x => x.ContralateralEarSide));

            // Take the values stored in the property factory as the initial value of the collection
            List<XyPair> xyPairz = xyPairsProperty.Value;
            // The working list is a copy of the stored value, so edits made through Add and Remove
            // never touch the list held by the property until they are published again; a null
            // stored list starts as empty.
            xyPairs = xyPairz == null ? new List<XyPair>() : xyPairz.Clone();

            // A null trace list from the chooser becomes an empty list, so traces is never null
            // after construction and Add, Remove and Dispose can use it without checks.
            List<Trace> tracez = tracesProperty.Value ?? new List<Trace>();
            traces = tracez.Clone();

            // Defaults are applied only after every property exists and only where the chosen
            // value is null, so a value taken from the copied instance or the object source is
            // kept as it is.
            if (timebaseProperty.Value == null)
            {
                // A missing timebase becomes 1000 milliseconds.
                timebaseProperty.Value = new Millisecond(1000);
            }
            if (admittanceProperty.Value == null)
            {
                // A missing admittance status becomes Y.
                admittanceProperty.Value = AdmittanceStatus.Y;
            }
            if (contralateralEarSideProperty.Value == null)
            {
                // A missing contralateral ear side takes the enumeration's default value.
                contralateralEarSideProperty.Value = Enumeration<ContralateralEarSide>.DefaultValue;
            }

            // Create an instance wide kind property list that can be used when IsSameKind() is called.
            kindProperties = new List<IModelProperty> { activatorProperty, stimulusStatusEarProperty };
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Adds the specified XyPair to the end of existing collection.
        /// </summary>
        /// <param name="xyPair">A XyPair.</param>
        /// <returns>True if the collection is changed, False otherwise</returns>
        public bool Add(XyPair xyPair)
        {
            // A null pair is refused and nothing is published.
            if (xyPair == null)
            {
                return false;
            }

            // The pair is added to the working list and then a fresh copy is published, so
            // listeners see a new list instance and a caller holding the previous XyPairs sees no
            // change.
            xyPairs.Add(xyPair);
            xyPairsProperty.Value = xyPairs.Clone();

            return true;
        }

        /// <summary>
        ///     Adds a collection of XyPairs to the end of existing collection.
        /// </summary>
        /// <param name="pairs">A collection of XyPairs.</param>
        public void Add(IEnumerable<XyPair> pairs)
        {
            // A null collection is ignored; null entries inside a collection are still added.
            if (pairs == null)
            {
                return;
            }

            xyPairs.AddRange(pairs);
            xyPairsProperty.Value = xyPairs.Clone();
        }

        /// <summary>
        ///     Removes the XyPair from the collection.
        /// </summary>
        /// <param name="xyPair">A XyPair.</param>
        /// <returns>True if the XyPair was successfully removed, False otherwise</returns>
        public bool Remove(XyPair xyPair)
        {
            // Removal uses the pair's own equality, takes the first match only, and publishes a
            // copy only when something was removed.
            bool removed = xyPairs.Remove(xyPair);
            if (removed)
            {
                xyPairsProperty.Value = xyPairs.Clone();
            }

            return removed;
        }

        /// <summary>
        ///     Clears the XyPair collection.
        /// </summary>
        public void ClearXyPairs()
        {
            // The working list is emptied and a fresh empty copy is published.
            xyPairs.Clear();
            xyPairsProperty.Value = xyPairs.Clone();
        }

        /// <summary>
        ///     Adds the specified Trace to the end of existing collection.
        /// </summary>
        /// <param name="trace">A Trace.</param>
        /// <returns>True if the collection is changed, False otherwise</returns>
        public bool Add(Trace trace)
        {
            // A null trace is refused and nothing is published.
            if (trace == null)
            {
                return false;
            }

            // The trace is added to the working list and a fresh copy is published, so a caller
            // holding the previous Traces keeps its own list.
            traces.Add(trace);
            tracesProperty.Value = traces.Clone();

            return true;
        }

        /// <summary>
        ///     Adds a collection of Traces to the end of existing collection.
        /// </summary>
        /// <param name="tracesToAdd">A collection of Traces.</param>
        public void Add(IEnumerable<Trace> tracesToAdd)
        {
            // A null collection is ignored; null entries inside a collection are still added.
            if (tracesToAdd == null)
            {
                return;
            }

            traces.AddRange(tracesToAdd);
            tracesProperty.Value = traces.Clone();
        }

        /// <summary>
        ///     Removes the Trace from the collection.
        /// </summary>
        /// <param name="trace">A Trace.</param>
        /// <returns>True if the Trace was successfully removed, False otherwise</returns>
        public bool Remove(Trace trace)
        {
            // Removal publishes a copy only when a trace was found; the removed trace is not
            // disposed here.
            bool removed = traces.Remove(trace);
            if (removed)
            {
                tracesProperty.Value = traces.Clone();
            }

            return removed;
        }

        /// <summary>
        ///     Clears the Trace collection.
        /// </summary>
        public void ClearTraces()
        {
            // The working list is emptied and a fresh empty copy is published.
            traces.Clear();
            tracesProperty.Value = traces.Clone();
        }

        /// <summary>
        ///     Returns true if this instance is of the same kind as the other instance.
        /// </summary>
        /// <remarks>
        ///     The idea of "kind" does not handle primary key types. Primary key types are unique in the database.
        /// </remarks>
        /// <param name="other">The other instance to compare with.</param>
        public override bool IsSameKind(IKind other)
        {
            // Anything that is not a ReflexTympanometry is never the same kind, whatever the base
            // class would say.
            var otherReflexTymp = other as ReflexTympanometry;
            if (otherReflexTymp == null)
            {
                return false;
            }

            // The base kind check must also hold, so both the base kind properties and the
            // activator and stimulus ear status have to match.
            return base.IsSameKind(other) && kindProperties.SequenceEqual(otherReflexTymp.kindProperties);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Names are read from the property expression so that renaming a property updates its name
        /// constant together with it.
        /// </summary>
        private static string GetPropertyName(Expression<Func<ReflexTympanometry, object>> propertyExpression)
        {
            return propertyExpression.GetPropertyName();
        }

        #endregion

        #region Additional overrides

        /// <summary>
        ///     Allows an object to control its own serialization.
        /// </summary>
        /// <remarks>
        ///     This method that will hydrate the specified <see cref="ISerializer" /> instance.
        /// </remarks>
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing, not even the base properties.
            if (serializer == null)
            {
                return;
            }

            // Base properties are written before this class's, matching the order in which the
            // constructor reads them back.
            base.Serialize(serializer);

            // Tell the hydrated instance to hydrate our property factory instance
            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        ///     Compare this instance to another instance for equality
        /// </summary>
        /// <param name="obj">the object to compare to</param>
        public override bool Equals(object obj)
        {
            // The same reference is equal at once, which skips the property comparison.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Equality needs the same derived type family, equal base state and equal properties
            // of this class, so it follows values rather than identity.
            var other = obj as ReflexTympanometry;
            return other != null &&
                   base.Equals(obj) &&
                   propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        ///     Converts this entity to a string
        /// </summary>
        public override string ToString()
        {
            // The text always names ReflexTympanometry, even for a derived instance.
            return $"{typeof(ReflexTympanometry).Name}: Entity Id = {EntityId}";
        }

        /// <summary>
        ///     Abstract method to get an entity snapshot for derived classes
        /// </summary>
        /// <returns>a string representing the current state of the entity</returns>
        public override string CreateStateSnapshot()
        {
            // The snapshot is the base snapshot followed by this class's property values, comma
            // separated.
            return base.CreateStateSnapshot().CommaSeparate(propertyFactory.ToString());
        }

        /// <summary>
        ///     Gets unique hashing code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash combines the base hash with the property factory, in step with Equals, so
            // two equal instances give the same hash.
            return
                (new object[]
                {
                    base.GetHashCode(), propertyFactory
                }).CalculateHashCode();
        }

        /// <summary>
        ///     Dispose of all of the properties associated with this IModel instance.
        /// </summary>
        public override void Dispose()
        {
            // The base is disposed first, then this class's properties, and then the working
            // lists.
            base.Dispose();

            // Dispose the property factory
            propertyFactory.Dispose();

            xyPairs.Clear();
            // Each trace in the working list is disposed before the list is emptied; a trace
            // removed earlier by Remove is not disposed here.
            traces.ForEach(tc => { tc.Dispose(); });
            traces.Clear();
            // The kind list is emptied, so IsSameKind on a disposed instance no longer compares
            // the activator and stimulus ear status.
            kindProperties.Clear();
        }

        #endregion
    }
}
