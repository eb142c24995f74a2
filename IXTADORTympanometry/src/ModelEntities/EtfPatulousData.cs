/*
 * Holds one patulous tube-function recording as a set of named properties kept by a single
 * PropertyFactory, with each public accessor reading or writing one of them. The three
 * constructors all run CtorHelper and differ only in where each property's first value is chosen
 * from: no source object, another instance to copy, or a stored object source. Equals,
 * GetHashCode, ToString and Serialize all hand off to the factory, so they cover exactly the
 * properties CtorHelper creates. Points can only grow, through Add, which swaps in a new list.
 * Dispose releases the factory first and then the points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// One recording of the patulous tube-function test: its settings (ear, probe tone,
    /// activator, stimulus ear, level and timing), the results as the instrument reports them
    /// (pressure, peak and decay), the test condition and the sampled points. All values live in
    /// factory properties, which drive equality, hashing, text and serialization.
    /// </summary>
    public class EtfPatulousData : ISerializable, IEtfPatulousData, IDisposable
    {
        /// <summary>
        /// Serialize sets this as the serializer's name, so stored data carries it as the type's
        /// identifier.
        /// </summary>
        public const string Moniker = "EtfPatulousData";
        /// <summary>
        /// Serialize writes this version after the properties.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Each key is taken from a property expression, not a literal. CtorHelper registers every
        /// property under these names, so the key a value is stored under tracks the accessor it
        /// belongs to.
        /// </summary>
        public static readonly string ActivatorPropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.Activator);
        public static readonly string DecayPropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.Decay);
        public static readonly string EarPropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.Ear);
        public static readonly string ImmittancePropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.Immittance);
        public static readonly string IntensityLevelPropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.IntensityLevel);
        public static readonly string OffTimePropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.OffTime);
        public static readonly string OnTimePropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.OnTime);
        public static readonly string PeakPropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.Peak);
        public static readonly string PressurePropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.Pressure);
        public static readonly string PreStimulusTimePropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.PreStimulusTime);
        public static readonly string ProbeTonePropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.ProbeTone);
        public static readonly string StimulusEarPropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.StimulusEar);
        public static readonly string PatulousTestConditionTypePropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.PatulousTestConditionType);
        public static readonly string PointsPropertyName = TypeUtil.GetPropertyName<EtfPatulousData>(x => x.Points);

        /// <summary>
        /// Owns every Property field below, and all of them are created by this factory in
        /// CtorHelper.
        /// </summary>
        private PropertyFactory<EtfPatulousData> propertyFactory;
        private Property<Stimulus> activatorProperty;
        private Property<string> decayProperty;
        private Property<Ear> earProperty;
        private Property<AdmittanceStatus> immittanceProperty;
        private Property<double> intensityLevelProperty;
        private Property<int> offTimeProperty;
        private Property<int> onTimeProperty;
        private Property<string> peakProperty;
        private Property<double> pressureProperty;
        private Property<int> preStimulusTimeProperty;
        private Property<ProbeTone> probeToneProperty;
        private Property<StimulusEar> stimulusEarProperty;
        private Property<PatulousTestConditionType> patulousTestConditionTypeProperty;
        private Property<List<PatulousPoint>> pointsProperty;

        public EtfPatulousData()
        {
            // With a null source there is no object whose values could be copied into the new
            // instance.
            CtorHelper(new DelegateValueChooser<EtfPatulousData>(null));
        }

        public EtfPatulousData(EtfPatulousData other)
        {
            // Copy constructor: each property's first value is chosen from other, through the same
            // lambdas that CtorHelper passes in.
            CtorHelper(new DelegateValueChooser<EtfPatulousData>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public EtfPatulousData(IObjectSource objectSource)
        {
            // Each property's first value is read from the stored object source by its property
            // name.
            CtorHelper(new DeserializerValueChooser<EtfPatulousData>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Every Property field must get a CreateProperty call here. A field that is left out stays
        /// null, its accessor throws NullReferenceException, and the factory does not hold it, so
        /// Equals, GetHashCode, ToString and Serialize leave it out.
        /// </summary>
        private void CtorHelper(IValueChooser<EtfPatulousData> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<EtfPatulousData>();
            propertyFactory.CreateProperty(ActivatorPropertyName, out activatorProperty, initialValueChooser.Choose(x => x.Activator));
            propertyFactory.CreateProperty(DecayPropertyName, out decayProperty, initialValueChooser.Choose(x => x.Decay));
            propertyFactory.CreateProperty(EarPropertyName, out earProperty, initialValueChooser.Choose(x => x.Ear));
            propertyFactory.CreateProperty(ImmittancePropertyName, out immittanceProperty, initialValueChooser.Choose(x => x.Immittance));
            propertyFactory.CreateProperty(IntensityLevelPropertyName, out intensityLevelProperty, initialValueChooser.Choose(x => x.IntensityLevel));
            propertyFactory.CreateProperty(OffTimePropertyName, out offTimeProperty, initialValueChooser.Choose(x => x.OffTime));
            propertyFactory.CreateProperty(OnTimePropertyName, out onTimeProperty, initialValueChooser.Choose(x => x.OnTime));
            propertyFactory.CreateProperty(PeakPropertyName, out peakProperty, initialValueChooser.Choose(x => x.Peak));
            propertyFactory.CreateProperty(PressurePropertyName, out pressureProperty, initialValueChooser.Choose(x => x.Pressure));
            propertyFactory.CreateProperty(PreStimulusTimePropertyName, out preStimulusTimeProperty, initialValueChooser.Choose(x => x.PreStimulusTime));
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty, initialValueChooser.Choose(x => x.ProbeTone));
            propertyFactory.CreateProperty(StimulusEarPropertyName, out stimulusEarProperty, initialValueChooser.Choose(x => x.StimulusEar));
            // This is the only value chosen through ChooseSerializable; every other property uses
            // Choose.
            propertyFactory.CreateProperty(PatulousTestConditionTypePropertyName, out patulousTestConditionTypeProperty, initialValueChooser.ChooseSerializable(x => x.PatulousTestConditionType));
            propertyFactory.CreateProperty(PointsPropertyName, out pointsProperty, initialValueChooser.Choose(x => x.Points));
        }

        public Stimulus Activator
        {
            get { return activatorProperty.Value; }
            set { activatorProperty.Value = value; }
        }

        public string Decay
        {
            get { return decayProperty.Value; }
            set { decayProperty.Value = value; }
        }

        public Ear Ear
        {
            get { return earProperty.Value; }
            set { earProperty.Value = value; }
        }

        public AdmittanceStatus Immittance
        {
            get { return immittanceProperty.Value; }
            set { immittanceProperty.Value = value; }
        }

        public double IntensityLevel
        {
            get { return intensityLevelProperty.Value; }
            set { intensityLevelProperty.Value = value; }
        }

        public int OffTime
        {
            get { return offTimeProperty.Value; }
            set { offTimeProperty.Value = value; }
        }

        public int OnTime
        {
            get { return onTimeProperty.Value; }
            set { onTimeProperty.Value = value; }
        }

        public string Peak
        {
            get { return peakProperty.Value; }
            set { peakProperty.Value = value; }
        }

        public double Pressure
        {
            get { return pressureProperty.Value; }
            set { pressureProperty.Value = value; }
        }

        public int PreStimulusTime
        {
            get { return preStimulusTimeProperty.Value; }
            set { preStimulusTimeProperty.Value = value; }
        }

        public ProbeTone ProbeTone
        {
            get { return probeToneProperty.Value; }
            set { probeToneProperty.Value = value; }
        }

        public StimulusEar StimulusEar
        {
            get { return stimulusEarProperty.Value; }
            set { stimulusEarProperty.Value = value; }
        }

        public PatulousTestConditionType PatulousTestConditionType
        {
            get { return patulousTestConditionTypeProperty.Value; }
            set { patulousTestConditionTypeProperty.Value = value; }
        }

        /// <summary>
        /// The sampled points in time order; they change only through Add.
        /// </summary>
        public IEnumerable<PatulousPoint> Points
        {
            // Hands out the stored list typed as a sequence. Callers are meant to change the
            // points only through Add, so that the change goes through the property setter.
            get { return pointsProperty.Value; }
        }

        /// <summary>
        /// Appends the points; a null sequence does nothing. The property gets a new list, so the
        /// change is reported.
        /// </summary>
        public void Add(IEnumerable<PatulousPoint> pointsToAdd)
        {
            // A null sequence leaves the points as they are, with no new list and no property
            // change.
            if (pointsToAdd == null)
            {
                return;
            }
            // Concat followed by ToList builds a new list instead of changing the old one. For
            // example, 3 stored points plus 2 new ones gives a new 5-element list that is assigned
            // to the property, while the old 3-element list is left unchanged.
            pointsProperty.Value = pointsProperty.Value.Concat(pointsToAdd).ToList();
        }

        public void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored, so nothing is written.
            if (serializer == null)
            {
                return;
            }
            // The factory writes all the properties first, then the moniker is set as the name and
            // the version is added.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override bool Equals(object obj)
        {
            // The same instance is equal to itself, so the property comparison is skipped.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The as cast yields null both for a null argument and for any other type, and either
            // case is unequal. Otherwise equality is the factory's comparison of all the
            // properties.
            var other = obj as EtfPatulousData;
            return other != null && propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            return propertyFactory.ToString();
        }

        public override int GetHashCode()
        {
            // The hash comes from the same factory that decides Equals, which keeps equal objects
            // giving equal hashes.
            return propertyFactory.GetHashCode();
        }

        public void Dispose()
        {
            // The factory is disposed first, then each point is disposed and the list emptied. The
            // null-conditional calls skip both steps when there is no list.
            propertyFactory.Dispose();
            pointsProperty.Value?.ForEach(point => point.Dispose());
            pointsProperty.Value?.Clear();
        }
    }
}
