/*
 * Records a noise-monitoring session as an Audiometry test. It holds average noise levels, noise
 * limits and their type, maximum limit, count and percentage, total test time and count, a
 * distraction alert and threshold alerts. These ten properties live in a second PropertyFactory,
 * separate from the one Audiometry keeps, so each override defers to Audiometry and then applies
 * the same step to this factory. Serialization writes the base data, then the ten properties, then
 * the moniker and format version. Deserialization accepts only the version held in VersionValue
 * and throws otherwise.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public class NoiseMonitoring : Audiometry, INoiseMonitoring
    {
        /// <summary>
        /// No source object is given to the value chooser, so the initial values are whatever
        /// DelegateValueChooser yields for a null source.
        /// </summary>
        public NoiseMonitoring()
         { 
            CtorHelper(new DelegateValueChooser<NoiseMonitoring>(null));
        }

        /// <summary>
        /// Used by Clone: Audiometry copies the base values, then the ten properties here are taken
        /// from other.
        /// </summary>
        public NoiseMonitoring(NoiseMonitoring other) : base(other)
        {
            CtorHelper(new DelegateValueChooser<NoiseMonitoring>(
                ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        /// <summary>
        /// Audiometry reads its values from objectSource first; the version check in
        /// CreateValueChooser runs only afterwards.
        /// </summary>
        public NoiseMonitoring(IObjectSource objectSource) : base(objectSource)
        {
            CtorHelper(CreateValueChooser(
                ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
        }

        private void CtorHelper(IValueChooser<NoiseMonitoring> initialValueChooser)
        {
            // Created without a change callback, whereas Audiometry hands OnPropertyChangedEvent
            // to its factory.
            propertyFactory = new PropertyFactory<NoiseMonitoring>();

            propertyFactory.CreateProperty(AvgNoiseLevelsPropertyName, out avgNoiseLevelsProperty,
               initialValueChooser.Choose(x => x.AverageNoiseLevels));

            propertyFactory.CreateProperty(LimitsPropertyName, out limitsProperty,
                initialValueChooser.Choose(x => x.Limits));

            propertyFactory.CreateProperty(MaxLimitPropertyName, out maxLimitProperty,
                initialValueChooser.Choose(x => x.MaxLimit));

            propertyFactory.CreateProperty(MaxCountPropertyName, out maxCountProperty,
                initialValueChooser.Choose(x => x.MaxCount));

            propertyFactory.CreateProperty(MaxPercentPropertyName, out maxPercentProperty,
                initialValueChooser.Choose(x => x.MaxPercent));

            propertyFactory.CreateProperty(TotalTestTimePropertyName, out totalTestTimeProperty,
                initialValueChooser.Choose(x => x.TotalTestTime));

            propertyFactory.CreateProperty(TotalTestCountPropertyName, out totalTestCountProperty,
                initialValueChooser.Choose(x => x.TotalTestCount));

            propertyFactory.CreateProperty(DistractionAlertPropertyName, out distractionAlertProperty,
               initialValueChooser.Choose(x => x.DistractionAlert));

            propertyFactory.CreateProperty(NoiseLimitTypePropertyName, out noiseLimitTypeProperty,
               initialValueChooser.Choose(x => x.LimitType));

            propertyFactory.CreateProperty(ThresholdAlertsPropertyName, out thresholdAlertsProperty,
               initialValueChooser.Choose(x => x.ThresholdAlerts));
        }

        /// <summary>
        /// The version comparison is an exact string match against VersionValue. Data marked 1.0 is
        /// read; any other text, for example 1.1, raises a FrameworkException naming the Moniker.
        /// </summary>
        private static IValueChooser<NoiseMonitoring> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
                return new DeserializerValueChooser<NoiseMonitoring>(objectSource);

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        /// <summary>
        /// Looks only at the ten properties in this class's factory; the Audiometry and Test values
        /// do not affect the result.
        /// </summary>
        public override bool IsEmpty { get { return propertyFactory.IsEmpty(); } }

        /// <summary>
        /// Fixed for every instance, independent of the property values.
        /// </summary>
        public override TestType TestType { get { return TestType.AutomatedAudiometry; } }

        public override string TestDescription { get { return Resources.AudiometryNoiseMonitoringPhrase; } }

        public NoiseLimitType LimitType
        {
            get => noiseLimitTypeProperty.Value;
            set => noiseLimitTypeProperty.Value = value;
        }

        public IEnumerable<AverageNoiseLevel> AverageNoiseLevels
        {
            get => avgNoiseLevelsProperty.Value;
            set => avgNoiseLevelsProperty.Value = value;
        }

        public IEnumerable<NoiseLimit> Limits
        {
            get => limitsProperty.Value;
            set => limitsProperty.Value = value;
        }

        public DistractionAlert DistractionAlert
        {
            get => distractionAlertProperty.Value;
            set => distractionAlertProperty.Value = value;
        }

        public double MaxLimit
        {
            get => maxLimitProperty.Value;
            set => maxLimitProperty.Value = value;
        }

        public int MaxCount
        {
            get => maxCountProperty.Value;
            set => maxCountProperty.Value = value;
        }

        public double MaxPercent
        {
            get => maxPercentProperty.Value;
            set => maxPercentProperty.Value = value;
        }

        public string TotalTestTime
        {
            get => totalTestTimeProperty.Value;
            set => totalTestTimeProperty.Value = value;
        }

        public int TotalTestCount
        {
            get => totalTestCountProperty.Value;
            set => totalTestCountProperty.Value = value;
        }

        public IEnumerable<ThresholdAlert> ThresholdAlerts
        {
            get => thresholdAlertsProperty.Value;
            set => thresholdAlertsProperty.Value = value;
        }

        /// <summary>
        /// Any NoiseMonitoring, including a derived type, counts as the same kind.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            return other is NoiseMonitoring;
        }

        /// <summary>
        /// Returns a new instance built by the copy constructor, carrying the base values and the
        /// ten properties.
        /// </summary>
        public override ITest Clone()
        {
            return new NoiseMonitoring(this);
        }

        /// <summary>
        /// Audiometry's IsChanged already covers Test and its own two properties, so this adds only
        /// the ten here.
        /// </summary>
        public override bool IsChanged()
        {
            return base.IsChanged() || propertyFactory.IsChanged();
        }

        public override bool IsChanged(string propertyName)
        {
            return base.IsChanged(propertyName) || propertyFactory.IsChanged(propertyName);
        }

        /// <summary>
        /// Clears the change flags at every level, base first.
        /// </summary>
        public override void ResetIsChanged()
        {
            base.ResetIsChanged();
            propertyFactory.ResetIsChanged();
        }

        private static string GetPropertyName(Expression<System.Func<NoiseMonitoring, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// A null serializer writes nothing. Otherwise the base data, then the ten properties, are
        /// written before Name is set to Moniker and the version is written, which
        /// CreateValueChooser later reads.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
                return;

            base.Serialize(serializer);

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Equal only when obj is a NoiseMonitoring and both the Audiometry comparison and this
        /// class's property values match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (!(obj is NoiseMonitoring other))
                return false;

            return base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Shows only the type name and EntityId, so two instances with different values but the
        /// same EntityId print alike; property values appear in CreateStateSnapshot instead.
        /// </summary>
        public override string ToString()
        {
            return $"{typeof(NoiseMonitoring).Name}: Id = {EntityId}";
        }

        public override string CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(base.CreateStateSnapshot(),
                propertyFactory.ToString());
        }

        /// <summary>
        /// Combines the base hash, which already includes Audiometry's properties, with the hash of
        /// the ten properties here, matching what Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Disposes this class's factory before the base, the reverse of the order Audiometry uses
        /// for its own factory.
        /// </summary>
        public override void Dispose()
        {
            propertyFactory.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Serialize writes Moniker and VersionValue with every instance. CreateValueChooser
        /// accepts only data whose version equals VersionValue, so changing it changes which stored
        /// data can be read.
        /// </summary>
        public const string Moniker = "NoiseMonitoring";
        public const string VersionValue = "1.0";

        /// <summary>
        /// CtorHelper registers each property under these names. They are resolved from
        /// expressions, so AvgNoiseLevelsPropertyName holds the name of AverageNoiseLevels and
        /// NoiseLimitTypePropertyName that of LimitType.
        /// </summary>
        public static readonly string AvgNoiseLevelsPropertyName = GetPropertyName(x => x.AverageNoiseLevels);
        public static readonly string LimitsPropertyName = GetPropertyName(x => x.Limits);
        public static readonly string MaxLimitPropertyName = GetPropertyName(x => x.MaxLimit);
        public static readonly string MaxCountPropertyName = GetPropertyName(x => x.MaxCount);
        public static readonly string MaxPercentPropertyName = GetPropertyName(x => x.MaxPercent);
        public static readonly string TotalTestTimePropertyName = GetPropertyName(x => x.TotalTestTime);
        public static readonly string TotalTestCountPropertyName = GetPropertyName(x => x.TotalTestCount);
        public static readonly string DistractionAlertPropertyName = GetPropertyName(x => x.DistractionAlert);
        public static readonly string NoiseLimitTypePropertyName = GetPropertyName(x => x.LimitType);
        public static readonly string ThresholdAlertsPropertyName = GetPropertyName(x => x.ThresholdAlerts);

        private Property<IEnumerable<AverageNoiseLevel>> avgNoiseLevelsProperty;
        private Property<IEnumerable<NoiseLimit>> limitsProperty;
        private Property<double> maxLimitProperty;
        private Property<int> maxCountProperty;
        private Property<double> maxPercentProperty;
        private Property<string> totalTestTimeProperty;
        private Property<int> totalTestCountProperty;
        private Property<DistractionAlert> distractionAlertProperty;
        private Property<NoiseLimitType> noiseLimitTypeProperty;
        private Property<IEnumerable<ThresholdAlert>> thresholdAlertsProperty;

        /// <summary>
        /// Holds the ten properties above and is separate from the private factory inside
        /// Audiometry.
        /// </summary>
        private PropertyFactory<NoiseMonitoring> propertyFactory;
    }
}
