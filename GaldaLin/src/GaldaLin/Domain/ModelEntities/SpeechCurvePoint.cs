namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    using System;
    using System.Linq.Expressions;
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.Properties;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Constraints;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;

    /// <summary>
    /// Defines a single Speech Curve Point in dB.
    /// </summary>
    public class SpeechCurvePoint : ISerializable, ISpeechCurvePoint
    {
        #region Moniker and Version

        /// <summary>
        /// Defines the moniker for serialization.
        /// </summary>
        public const string Moniker = "SpeechCurvePoint";

        /// <summary>
        /// Defines the version of this object.
        /// </summary>
        private const string VersionValue = "1.1";

        #endregion Moniker and Version

        #region Property Names

        /// <summary>
        /// Defines the name for the Score property.
        /// </summary>
        public static readonly string ScorePropertyName = GetPropertyName(x => x.Score);

        /// <summary>
        /// Defines the name for the IntensityLevel property.
        /// </summary>
        public static readonly string IntensityLevelPropertyName = GetPropertyName(x => x.IntensityLevel);

        #endregion Property Names

        /// <summary>
        /// Constraint used for the Score property.
        /// </summary>
        private static readonly IConstraint<Percent> ScoreConstraint = new NotNullConstraint<Percent>();

        /// <summary>
        /// Constraint used for the IntensityLevel property.
        /// </summary>
        private static readonly IConstraint<Decibel> IntensityLevelConstraint = new NotNullConstraint<Decibel>();

        /// <summary>
        /// The PropertyFactory instance.
        /// </summary>
        private readonly PropertyFactory<SpeechCurvePoint> propertyFactory;

        /// <summary>
        /// The Score property.
        /// </summary>
        private readonly Property<Percent> scoreProperty;

        /// <summary>
        /// The IntensityLevel property.
        /// </summary>
        private readonly Property<Decibel> intensityLevelProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechCurvePoint"/> class.
        /// </summary>
        /// <param name="score">The percent score for the speech curve point.</param>
        /// <param name="intensityLevel">The speech presentation level for the speech curve point.</param>
        public SpeechCurvePoint(Percent score, Decibel intensityLevel)
        : this(new DelegateValueChooser<ISpeechCurvePoint>(new InitializerHelper { Score = score, IntensityLevel = intensityLevel }))
        {
        }

        #region ISerializable Support

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechCurvePoint"/> class.
        /// </summary>
        /// <param name="objectSource">The source for deserializing this object.</param>
        public SpeechCurvePoint(IObjectSource objectSource)
        : this(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechCurvePoint"/> class.
        /// </summary>
        /// <param name="initialValueChooser">The initial values.</param>
        private SpeechCurvePoint(IValueChooser<ISpeechCurvePoint> initialValueChooser)
        {
            // This factory has no change callback. A speech curve point raises no property-changed
            // events.
            this.propertyFactory = new PropertyFactory<SpeechCurvePoint>();
            // Each property has a not-null constraint. This holds both for points built directly
            // and for points that are deserialized.
            this.propertyFactory.CreateProperty(ScorePropertyName, out this.scoreProperty, ScoreConstraint, initialValueChooser.Choose(x => x.Score));
            // The score is created before the intensity level, but both are always set before
            // construction finishes.
            this.propertyFactory.CreateProperty(IntensityLevelPropertyName, out this.intensityLevelProperty, IntensityLevelConstraint, initialValueChooser.Choose(x => x.IntensityLevel));
        }

        /// <summary>
        /// Create a DeserializerValueChooser capable of dealing with the various deserialization versions.
        /// </summary>
        /// <param name="objectSource">The source for reading the serialized data.</param>
        /// <returns>A DeserializerValueChooser capable of dealing with the various deserialization versions.</returns>
        private static DeserializerValueChooser<ISpeechCurvePoint> CreateValueChooser(IObjectSource objectSource)
        {
            // The version is read before any property value is read. Only the current version is
            // accepted.
            var version = SerializableUtil.ReadVersion(objectSource);
            // Any other stored version is rejected with an exception, whether it is older or
            // newer. Because of that, data written at any version other than the current one
            // cannot be loaded.
            return version == VersionValue
                       ? new DeserializerValueChooser<ISpeechCurvePoint>(objectSource)
                       : throw new FrameworkException(
                             SerializableUtil.NewerDataPhrase,
                             Resources.SpeechCurvePointPhrase);
        }

        #endregion ISerializable Support

        /// <summary>
        /// Gets the percent score of the speech presentation.
        /// </summary>
        public Percent Score => this.scoreProperty.Value;

        /// <summary>
        /// Gets the speech presentation level.
        /// </summary>
        public Decibel IntensityLevel => this.intensityLevelProperty.Value;

        /// <summary>
        /// Compare for equality.
        /// </summary>
        /// <param name="obj">The object to which to compare this instance.</param>
        /// <returns>A value indicating the result of comparison.</returns>
        public override bool Equals(object obj)
        {
            // This is a reference-equality shortcut, the same as in the tone detail.
            if (this == obj)
            {
                return true;
            }

            // Two points are equal when their score and intensity level are equal.
            return obj is SpeechCurvePoint lhs && this.propertyFactory.Equals(lhs.propertyFactory);
        }

        /// <summary>
        /// Get the hash code for this instance.
        /// </summary>
        /// <returns>The hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // The hash code is based on the same values that Equals compares.
            return this.propertyFactory.GetHashCode();
        }

        /// <summary>
        /// Gets the property name from the property expression.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns>The name of the property from the property expression.</returns>
        private static string GetPropertyName(Expression<Func<SpeechCurvePoint, object>> propertyExpression)
        {
            // This is evaluated during static initialization. The names it produces are used as
            // the serialized field names.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored silently.
            if (serializer == null)
            {
                return;
            }

            // Unlike in the tone detail, the property values here are written before the name is
            // set. This ordering should be kept unless the serializer is known not to depend on
            // it.
            this.propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Helper class used to implement ISpeechCurvePoint.
        /// </summary>
        private class InitializerHelper : ISpeechCurvePoint
        {
            /// <summary>
            /// Gets the percent speech presentation.
            /// </summary>
            public Percent Score { get; set; }

            /// <summary>
            /// Gets the speech presentation level.
            /// </summary>
            public Decibel IntensityLevel { get; set; }
        }
    }
}
