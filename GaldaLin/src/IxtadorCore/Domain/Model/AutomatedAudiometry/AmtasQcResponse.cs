/*
 * Holds three response-time figures as change-tracked double properties in one PropertyFactory,
 * following the same pattern as the indicator and prediction classes. Constructors route through
 * CtorHelper with a chooser that is empty, copies another instance, or reads a serialized source
 * at version 1.0. IsChanged and ResetIsChanged act on the factory, and Serialize writes the
 * values, then the Moniker and version.
 */
using System;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    /// Serves as the Response value inside AmtasQcIndicators, where it is chosen with
    /// ChooseSerializable. Unlike the other two classes, it implements no IDisposable and has no
    /// Dispose method.
    /// </summary>
    public class AmtasQcResponse : GaldaLin.Domain.Model.AutomatedAudiometry.IAmtasQcResponse, ICustomSerializableEx, ISerializable, IChanged
    {
        public const string Moniker = "AmtasQcResponse";

        public const string VersionValue = "1.0";

        /// <summary>
        /// Names come from the property expressions, and each double is boxed inside the
        /// object-returning lambda.
        /// </summary>
        public static readonly string ResponseTimePerTrialPropertyName = GetPropertyName(x => x.ResponseTimePerTrial);

        public static readonly string GlobalResponseTimePropertyName = GetPropertyName(x => x.GlobalResponseTime);

        public static readonly string GlobalResponseTrialsPropertyName = GetPropertyName(x => x.GlobalResponseTrials);

        private Property<double> responseTimePerTrialProperty;

        private Property<double> globalResponseTimeProperty;

        /// <summary>
        /// All three figures, including GlobalResponseTrials, are held as double.
        /// </summary>
        private Property<double> globalResponseTrialsProperty;

        private PropertyFactory<AmtasQcResponse> propertyFactory;

        public AmtasQcResponse()
        {
            CtorHelper(new DelegateValueChooser<AmtasQcResponse>(null));
        }

        public AmtasQcResponse(AmtasQcResponse other)
        {
            // Rejects a null other before CtorHelper builds anything.
            CtorHelper(new DelegateValueChooser<AmtasQcResponse>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        public AmtasQcResponse(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
        }

        private void CtorHelper(IValueChooser<AmtasQcResponse> initialValueChooser)
        {
            // The factory is created first because every CreateProperty call registers with it and
            // assigns the out field.
            propertyFactory = new PropertyFactory<AmtasQcResponse>();
            propertyFactory.CreateProperty(ResponseTimePerTrialPropertyName, out responseTimePerTrialProperty, initialValueChooser.Choose(x => x.ResponseTimePerTrial));
            propertyFactory.CreateProperty(GlobalResponseTimePropertyName, out globalResponseTimeProperty, initialValueChooser.Choose(x => x.GlobalResponseTime));
            propertyFactory.CreateProperty(GlobalResponseTrialsPropertyName, out globalResponseTrialsProperty, initialValueChooser.Choose(x => x.GlobalResponseTrials));
        }

        private static IValueChooser<AmtasQcResponse> CreateValueChooser(IObjectSource objectSource)
        {
            // Only the exact version string 1.0 is read; for example, 2.0 skips the return and
            // throws.
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<AmtasQcResponse>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public double ResponseTimePerTrial
        {
            get => responseTimePerTrialProperty.Value;
            // Setters pass values straight to the property holder, with no checks in this class.
            set => responseTimePerTrialProperty.Value = value;
        }

        public double GlobalResponseTime
        {
            get => globalResponseTimeProperty.Value;
            set => globalResponseTimeProperty.Value = value;
        }

        public double GlobalResponseTrials
        {
            get => globalResponseTrialsProperty.Value;
            set => globalResponseTrialsProperty.Value = value;
        }

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName)
        {
            // Expects one of the three static name fields.
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<AmtasQcResponse, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                // A null serializer is skipped silently.
                return;
            }

            // Properties are written before the Moniker and the version that CreateValueChooser
            // checks when this object is read back.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }
    }
}
