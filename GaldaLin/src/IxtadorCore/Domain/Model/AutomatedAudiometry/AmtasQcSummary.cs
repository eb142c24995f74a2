/*
 * Holds a set of quality-control figures as change-tracked double values. Each value lives in a
 * Property made by one PropertyFactory. Every constructor passes a value chooser to CtorHelper,
 * which takes each starting value from nothing, from another instance, or from an object source
 * whose version has been checked. After that the factory answers IsChanged and ResetIsChanged,
 * writes every property in Serialize and is released by Dispose.
 */
using System;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
    public class AmtasQcSummary : IAmtasQcSummary
    {
        /// <summary>
        /// Written as the serializer name, and passed to FrameworkException when a stored version
        /// is rejected.
        /// </summary>
        public const string Moniker = "AmtasQcSummary";

        /// <summary>
        /// The only version string CreateValueChooser accepts, and the one Serialize writes.
        /// </summary>
        public const string VersionValue = "1.0";

        #region Public Properties

        /// <summary>
        /// Every public property reads and writes through its Property field, so edits land in the
        /// objects the factory created and later serializes; the fields are null until CtorHelper
        /// has run.
        /// </summary>
        public double TotalCatchTrials
        {
            get => totalCatchTrialsProperty.Value;
            set => totalCatchTrialsProperty.Value = value;
        }

        public double Thresholds
        {
            get => thresholdsProperty.Value;
            set => thresholdsProperty.Value = value;
        }

        public double QcFails
        {
            get => qcFailsProperty.Value;
            set => qcFailsProperty.Value = value;
        }

        public double Trials
        {
            get => trialsProperty.Value;
            set => trialsProperty.Value = value;
        }

        public double TzTime
        {
            get => tzTimeProperty.Value;
            set => tzTimeProperty.Value = value;
        }

        public double TestRetest
        {
            get => testRetestProperty.Value;
            set => testRetestProperty.Value = value;
        }

        public double MaskerAlerts
        {
            get => maskerAlertsProperty.Value;
            set => maskerAlertsProperty.Value = value;
        }

        #endregion

        /// <summary>
        /// The chooser gets no source instance, so DelegateValueChooser alone decides what starting
        /// values this yields.
        /// </summary>
        public AmtasQcSummary()
        {
            CtorHelper(new DelegateValueChooser<IAmtasQcSummary>(null));
        }

        /// <summary>
        /// other is checked for null first; each property then starts from the value the matching
        /// selector reads on other.
        /// </summary>
        public AmtasQcSummary(AmtasQcSummary other)
        {
            CtorHelper(new DelegateValueChooser<IAmtasQcSummary>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        /// <summary>
        /// The version is checked in CreateValueChooser before CtorHelper creates any property, so
        /// a mismatch throws before the object is partly filled.
        /// </summary>
        public AmtasQcSummary(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
        }

        /// <summary>
        /// The factory must exist first, because each CreateProperty call assigns its backing field
        /// through out. Each selector tells the chooser which source value belongs to that property
        /// name.
        /// </summary>
        private void CtorHelper(IValueChooser<IAmtasQcSummary> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<AmtasQcSummary>();

            propertyFactory.CreateProperty(TotalCatchTrialsPropertyName, out totalCatchTrialsProperty, initialValueChooser.Choose((IAmtasQcSummary x) => x.TotalCatchTrials));
            propertyFactory.CreateProperty(ThresholdsPropertyName, out thresholdsProperty, initialValueChooser.Choose((IAmtasQcSummary x) => x.Thresholds));
            propertyFactory.CreateProperty(QcFailsPropertyName, out qcFailsProperty, initialValueChooser.Choose((IAmtasQcSummary x) => x.QcFails));
            propertyFactory.CreateProperty(TrialsPropertyName, out trialsProperty, initialValueChooser.Choose((IAmtasQcSummary x) => x.Trials));
            propertyFactory.CreateProperty(TzTimePropertyName, out tzTimeProperty, initialValueChooser.Choose((IAmtasQcSummary x) => x.TzTime));
            propertyFactory.CreateProperty(TestRetestPropertyName, out testRetestProperty, initialValueChooser.Choose((IAmtasQcSummary x) => x.TestRetest));
            propertyFactory.CreateProperty(MaskerAlertsPropertyName, out maskerAlertsProperty, initialValueChooser.Choose((IAmtasQcSummary x) => x.MaskerAlerts));
        }

        /// <summary>
        /// The string comparison is exact and ordinal, so any stored version other than 1.0, older
        /// or newer, throws.
        /// </summary>
        private static IValueChooser<AmtasQcSummary> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) != VersionValue)
            {
                throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
            }

            return new DeserializerValueChooser<AmtasQcSummary>(objectSource);
        }


        /// <summary>
        /// Reports whether any property made by the factory has changed; ResetIsChanged clears that
        /// state.
        /// </summary>
        public bool IsChanged() => propertyFactory.IsChanged();

        /// <summary>
        /// Expects one of the static PropertyName fields below as the name.
        /// </summary>
        public bool IsChanged(string propertyName) => propertyFactory.IsChanged(propertyName);

        public void ResetIsChanged() => propertyFactory.ResetIsChanged();

        /// <summary>
        /// Turns a selector such as x =&gt; x.Trials into the property name used for registration
        /// and change queries.
        /// </summary>
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<AmtasQcSummary, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// A null serializer is ignored, not rejected. Here Name is set before the properties are
        /// written, and the version is written last.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer is null)
            {
                return;
            }

            serializer.Name = Moniker;
            propertyFactory.Serialize(serializer);
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Static initializers run before any instance constructor, so these names are set by the
        /// time CtorHelper uses them.
        /// </summary>
        public static readonly string TotalCatchTrialsPropertyName = GetPropertyName(x => x.TotalCatchTrials);

        private Property<double> totalCatchTrialsProperty;

        public static readonly string ThresholdsPropertyName = GetPropertyName(x => x.Thresholds);

        private Property<double> thresholdsProperty;

        public static readonly string QcFailsPropertyName = GetPropertyName(x => x.QcFails);

        private Property<double> qcFailsProperty;

        public static readonly string TrialsPropertyName = GetPropertyName(x => x.Trials);

        private Property<double> trialsProperty;

        public static readonly string TzTimePropertyName = GetPropertyName(x => x.TzTime);

        private Property<double> tzTimeProperty;

        public static readonly string TestRetestPropertyName = GetPropertyName(x => x.TestRetest);

        private Property<double> testRetestProperty;

        public static readonly string MaskerAlertsPropertyName = GetPropertyName(x => x.MaskerAlerts);

        private Property<double> maskerAlertsProperty;

        /// <summary>
        /// Owns every Property above; CtorHelper creates it and Dispose releases it.
        /// </summary>
        private PropertyFactory<AmtasQcSummary> propertyFactory;

        public void Dispose() => propertyFactory.Dispose();
    }

}
