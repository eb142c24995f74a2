/*
 * Holds one noise reading made of three change-tracked values: an integer Frequency and the
 * doubles Limit and Measured. Each value lives in a Property created by a shared PropertyFactory.
 * Every constructor passes a value chooser to CtorHelper, which supplies the starting values: an
 * empty chooser, one that copies another instance, or one that reads a serialized source whose
 * version must match VersionValue. The factory then handles change tracking, serialization and
 * disposal, so none of these work until CtorHelper has run.
 */
using System;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class AverageNoiseLevel : IAverageNoiseLevel
    {
        #region Public Properties

        public const string Moniker = "AverageNoiseLevel";
        /// <summary>
        /// Each name is built from a lambda, so the key stays tied to its property; CtorHelper
        /// registers the properties under these names, and IsChanged(string) looks them up by the
        /// same names.
        /// </summary>
        public static readonly string FrequencyPropertyName = GetPropertyName(x => x.Frequency);
        public static readonly string LimitPropertyName = GetPropertyName(x => x.Limit);
        public static readonly string MeasuredPropertyName = GetPropertyName(x => x.Measured);
        public const string VersionValue = "1.0";

        #endregion

        PropertyFactory<AverageNoiseLevel> propertyFactory;
        Property<int> frequencyProperty;
        Property<double> limitProperty;
        Property<double> measuredProperty;

        #region Constructors

        public AverageNoiseLevel()
        {
            CtorHelper(new DelegateValueChooser<AverageNoiseLevel>(null));
        }

        public AverageNoiseLevel(AverageNoiseLevel other)
        {
            // The other argument goes through VerifyMandatoryArgument first, and the chooser then
            // reads from it each time CtorHelper asks for a property's starting value.
            CtorHelper(new DelegateValueChooser<AverageNoiseLevel>(other.VerifyMandatoryArgument("other")));
        }

        public AverageNoiseLevel(IObjectSource objectSource)
        {
            // CreateValueChooser checks the version before CtorHelper runs, so a mismatch throws
            // before propertyFactory is ever assigned.
            CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")));
        }

        void CtorHelper(IValueChooser<AverageNoiseLevel> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<AverageNoiseLevel>();

            propertyFactory.CreateProperty(FrequencyPropertyName, out frequencyProperty, initialValueChooser.Choose(x => x.Frequency));
            propertyFactory.CreateProperty(LimitPropertyName, out limitProperty, initialValueChooser.Choose(x => x.Limit));
            propertyFactory.CreateProperty(MeasuredPropertyName, out measuredProperty, initialValueChooser.Choose(x => x.Measured));
        }

        static IValueChooser<AverageNoiseLevel> CreateValueChooser(IObjectSource objectSource)
        {
            // Only data written with the exact version string 1.0 is read; any other string throws
            // a FrameworkException carrying NewerDataPhrase and the Moniker.
            return (objectSource.ReadVersion() == VersionValue)
                       ? new DeserializerValueChooser<AverageNoiseLevel>(objectSource)
                       : throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        #endregion

        #region Public Methods

        public int Frequency
        {
            get => frequencyProperty.Value;
            set => frequencyProperty.Value = value;
        }

        public double Limit
        {
            get => limitProperty.Value;
            set => limitProperty.Value = value;
        }

        public double Measured
        {
            get => measuredProperty.Value;
            set => measuredProperty.Value = value;
        }
        #endregion

        #region Implementation of IChangeTracking

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }
        #endregion

        static string GetPropertyName(System.Linq.Expressions.Expression<Func<AverageNoiseLevel, object>> propertyExpression)
        {
            return propertyExpression.GetPropertyName();
        }

        public void Serialize(ISerializer serializer)
        {
            // A null serializer makes this method a silent no-op, with no name, values or version
            // written.
            if (serializer != null)
            {
                serializer.Name = Moniker;

                propertyFactory.Serialize(serializer);
                serializer.WriteVersion(VersionValue);
            }
        }

        public void Dispose()
        {
            // The null check covers an instance whose factory was never assigned.
            propertyFactory?.Dispose();
        }
    }
}
