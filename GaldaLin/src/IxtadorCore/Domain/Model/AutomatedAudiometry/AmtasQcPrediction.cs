/*
 * Keeps a prediction as three change-tracked properties: an intercept, a list of prediction values
 * and a status. They are registered with one PropertyFactory under names taken from the
 * properties' expressions. Every constructor runs CtorHelper with a value chooser that is empty,
 * copies another instance, or reads a serialized source whose version must be exactly 1.0.
 * Serialize writes the properties, then the Moniker and version.
 */
using System;
using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
    public class AmtasQcPrediction : IAmtasQcPrediction, ICustomSerializableEx, ISerializable, IChanged, IDisposable
    {
        public const string Moniker = "AmtasQcPrediction";

        public const string VersionValue = "1.0";

        /// <summary>
        /// The lambda is typed to return object, so Intercept, a double, is boxed inside the
        /// expression passed to TypeUtil.
        /// </summary>
        public static readonly string InterceptPropertyName = GetPropertyName((x) => x.Intercept);

        public static readonly string PredictionValuesPropertyName = GetPropertyName((x) => x.PredictionValues);

        public static readonly string PredictionStatusPropertyName = GetPropertyName((x) => x.PredictionStatus);

        private Property<double> interceptProperty;

        private Property<List<QcPredictionValue>> predictionValuesProperty;

        private Property<QcPredictionStatus> predictionStatusProperty;

        private PropertyFactory<AmtasQcPrediction> propertyFactory;

        public AmtasQcPrediction()
        {
            CtorHelper(new DelegateValueChooser<AmtasQcPrediction>(null));
        }

        public AmtasQcPrediction(AmtasQcPrediction other)
        {
            // nameof keeps the reported argument name in step with the parameter's name.
            CtorHelper(new DelegateValueChooser<AmtasQcPrediction>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        public AmtasQcPrediction(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
        }

        private void CtorHelper(IValueChooser<AmtasQcPrediction> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<AmtasQcPrediction>();
            // Generic types are inferred from each out field, so the three properties are
            // Property<double>, Property<List<QcPredictionValue>> and
            // Property<QcPredictionStatus>.
            propertyFactory.CreateProperty(InterceptPropertyName, out interceptProperty, initialValueChooser.Choose(x => x.Intercept));
            propertyFactory.CreateProperty(PredictionValuesPropertyName, out predictionValuesProperty, initialValueChooser.Choose(x => x.PredictionValues));
            propertyFactory.CreateProperty(PredictionStatusPropertyName, out predictionStatusProperty, initialValueChooser.Choose(x => x.PredictionStatus));
        }

        private static IValueChooser<AmtasQcPrediction> CreateValueChooser(IObjectSource objectSource)
        {
            // Exact string match: a source stamped 1.0 is read, and any other version throws with
            // this Moniker.
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<AmtasQcPrediction>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public double Intercept
        {
            get => interceptProperty.Value;
            set => interceptProperty.Value = value;
        }

        public IEnumerable<QcPredictionValue> PredictionValues
        {
            get => predictionValuesProperty.Value;
            // Copied into a new List on set, and null stays null. The getter returns the stored
            // list itself.
            set => predictionValuesProperty.Value = value == null ? null : new List<QcPredictionValue>(value);
        }

        public QcPredictionStatus PredictionStatus
        {
            get => predictionStatusProperty.Value;
            // Status and Intercept are stored directly, without a copy.
            set => predictionStatusProperty.Value = value;
        }

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName)
        {
            // The name is expected to be one of the static property-name fields, such as
            // PredictionStatusPropertyName.
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<AmtasQcPrediction, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void Serialize(ISerializer serializer)
        {
            // With no serializer, nothing is written and no error is raised.
            if (serializer == null)
            {
                return;
            }

            // The version written after the properties is the one CreateValueChooser compares on
            // the way back in.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
        }
    }
}
