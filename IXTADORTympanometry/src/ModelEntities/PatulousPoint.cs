/*
 * Holds one sample of a patulous recording as four double-valued factory properties. Both
 * constructors go through CtorHelper, which creates the properties from a value chooser: the value
 * constructor wraps its arguments in the private Initializer, and the deserializing constructor
 * reads them from an object source. ToXyPair turns the sample into a curve point. Equality,
 * hashing, text and serialization come from the factory.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// One time sample of a patulous tube-function recording: the time in seconds, the impedance
    /// and phase measured then, and the stimulus level at that moment. The values live in factory
    /// properties, which also drive equality, hashing, text and serialization.
    /// </summary>
    public class PatulousPoint : ISerializable, IPatulousPoint, IDisposable
    {
        public const string Moniker = "PatulousPoint";
        private const string VersionValue = "1.0";

        /// <summary>
        /// Keys of the four properties, taken once per type from the property lambdas and used by
        /// the factory and serialization.
        /// </summary>
        private static readonly string TimePropertyName = TypeUtil.GetPropertyName<PatulousPoint>(x => x.Time);
        private static readonly string ImpedancePropertyName = TypeUtil.GetPropertyName<PatulousPoint>(x => x.Impedance);
        private static readonly string PhasePropertyName = TypeUtil.GetPropertyName<PatulousPoint>(x => x.Phase);
        private static readonly string StimulusLevelPropertyName = TypeUtil.GetPropertyName<PatulousPoint>(x => x.StimulusLevel);

        /// <summary>
        /// Built without a change callback; the class is not a NotifyPropertyChanged source, so
        /// setters raise no change notice.
        /// </summary>
        private PropertyFactory<PatulousPoint> propertyFactory;
        private Property<double> timeProperty;
        private Property<double> impedanceProperty;
        private Property<double> phaseProperty;
        private Property<double> stimulusLevelProperty;

        /// <summary>
        /// The values in the order the instrument sends them: time, impedance, phase, stimulus level.
        /// </summary>
        public PatulousPoint(double time, double impedance, double phase, double stimulusLevel)
        {
            // The arguments are wrapped in an Initializer so the same IPatulousPoint chooser can
            // pick them member by member; e.g. new PatulousPoint(1.5, 0.8, 12, 85) starts Time at
            // 1.5, Impedance at 0.8, Phase at 12 and StimulusLevel at 85.
            CtorHelper(new DelegateValueChooser<IPatulousPoint>(new Initializer
            {
                Time = time,
                Impedance = impedance,
                Phase = phase,
                StimulusLevel = stimulusLevel
            }));
        }

        public PatulousPoint(IObjectSource objectSource)
        {
            // The source goes through ArgumentUtil's mandatory check before the chooser reads the
            // four values from it.
            CtorHelper(new DeserializerValueChooser<IPatulousPoint>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// The chooser is typed on IPatulousPoint rather than on this class, which is what lets the
        /// private Initializer serve as its source.
        /// </summary>
        private void CtorHelper(IValueChooser<IPatulousPoint> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<PatulousPoint>();
            // Each call fills its out field, so the getters work only once all four calls have
            // run.
            propertyFactory.CreateProperty(TimePropertyName, out timeProperty, initialValueChooser.Choose(x => x.Time));
            propertyFactory.CreateProperty(ImpedancePropertyName, out impedanceProperty, initialValueChooser.Choose(x => x.Impedance));
            propertyFactory.CreateProperty(PhasePropertyName, out phaseProperty, initialValueChooser.Choose(x => x.Phase));
            propertyFactory.CreateProperty(StimulusLevelPropertyName, out stimulusLevelProperty, initialValueChooser.Choose(x => x.StimulusLevel));
        }

        public double Time
        {
            get { return timeProperty.Value; }
            set { timeProperty.Value = value; }
        }

        public double Impedance
        {
            get { return impedanceProperty.Value; }
            set { impedanceProperty.Value = value; }
        }

        public double Phase
        {
            get { return phaseProperty.Value; }
            set { phaseProperty.Value = value; }
        }

        public double StimulusLevel
        {
            get { return stimulusLevelProperty.Value; }
            set { stimulusLevelProperty.Value = value; }
        }

        /// <summary>
        /// The point as a curve point: impedance (with its phase) against time.
        /// </summary>
        public XyPair ToXyPair()
        {
            // Only time, impedance and phase go into the pair, so the stimulus level is lost; a
            // new XyPair is made on every call.
            return new XyPair(Time, Impedance, Phase);
        }

        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                // With no serializer nothing is written.
                return;
            }
            // Property values go first; the element name and version are set afterwards.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var other = obj as PatulousPoint;
            // Equal when the four stored values are equal as the factory compares them, whether or
            // not it is the same instance.
            return other != null && propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            return propertyFactory.ToString();
        }

        public override int GetHashCode()
        {
            // Hashes the factory state that Equals compares, so setting a value changes the hash.
            return propertyFactory.GetHashCode();
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
        }

        /// <summary>
        /// Carrier for the constructor arguments only; being private and nested, it is never
        /// exposed, and the values live on in the factory properties.
        /// </summary>
        private class Initializer : IPatulousPoint
        {
            public double Time { get; set; }
            public double Impedance { get; set; }
            public double Phase { get; set; }
            public double StimulusLevel { get; set; }
        }
    }
}
