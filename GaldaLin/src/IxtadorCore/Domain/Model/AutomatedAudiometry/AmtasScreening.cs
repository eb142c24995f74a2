/*
 * Describes one screening run: its date, version text, level, pass criterion, predicted accuracy
 * and a sequence of results. Each of these is a change-tracked Property made by one shared
 * PropertyFactory. The three constructors hand CtorHelper a value chooser that seeds every
 * property from nothing, from another screening, or from a version-checked object source.
 * Serialize writes the properties and then the name and version. IsChanged, ResetIsChanged and
 * Dispose hand off to the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
    public class AmtasScreening : IAmtasScreening
    {
        /// <summary>
        /// Used as the serializer name and as the context of the version-mismatch exception.
        /// </summary>
        public const string Moniker = "AmtasScreening";

        public const string VersionValue = "1.0";

        public DateTime ScreeningDateTime
        {
            get { return screeningDateTimeProperty.Value; }
            set { screeningDateTimeProperty.Value = value; }
        }

        /// <summary>
        /// A stored data value, separate from VersionValue, which is the serialization format
        /// version checked on load and written by Serialize.
        /// </summary>
        public string Version
        {
            get { return versionProperty.Value; }
            set { versionProperty.Value = value; }
        }

        public int ScreeningLevel
        {
            get { return screeningLevelProperty.Value; }
            set { screeningLevelProperty.Value = value; }
        }

        public int PassCriterion
        {
            get { return passCriterionProperty.Value; }
            set { passCriterionProperty.Value = value; }
        }

        public PredictedAccuracy PredictedAccuracy
        {
            get { return predictedAccuracyProperty.Value; }
            set { predictedAccuracyProperty.Value = value; }
        }

        /// <summary>
        /// The setter stores a new List copy, so later changes to the caller's collection do not
        /// reach this object, and null stays null. The getter returns the stored list itself, not a
        /// copy.
        /// </summary>
        public IEnumerable<AmtasScreeningResult> ScreeningResults
        {
            get { return screeningResultsProperty.Value; }
            set { screeningResultsProperty.Value = value == null ? null : new List<AmtasScreeningResult>(value); }
        }

        public AmtasScreening()
        {
            CtorHelper(new DelegateValueChooser<AmtasScreening>(null));
        }

        /// <summary>
        /// other is checked for null before any property is created.
        /// </summary>
        public AmtasScreening(AmtasScreening other)
        {
            CtorHelper(new DelegateValueChooser<AmtasScreening>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public AmtasScreening(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Starting values go straight into CreateProperty, not through the public setters, so the
        /// List copy made by the ScreeningResults setter does not happen here.
        /// </summary>
        private void CtorHelper(IValueChooser<AmtasScreening> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<AmtasScreening>();

            propertyFactory.CreateProperty(ScreeningDateTimePropertyName, out screeningDateTimeProperty, initialValueChooser.Choose((AmtasScreening x) => x.ScreeningDateTime));
            propertyFactory.CreateProperty(VersionPropertyName, out versionProperty, initialValueChooser.Choose((AmtasScreening x) => x.Version));
            propertyFactory.CreateProperty(ScreeningLevelPropertyName, out screeningLevelProperty, initialValueChooser.Choose((AmtasScreening x) => x.ScreeningLevel));
            propertyFactory.CreateProperty(PassCriterionPropertyName, out passCriterionProperty, initialValueChooser.Choose((AmtasScreening x) => x.PassCriterion));
            propertyFactory.CreateProperty(PredictedAccuracyPropertyName, out predictedAccuracyProperty, initialValueChooser.Choose((AmtasScreening x) => x.PredictedAccuracy));
            propertyFactory.CreateProperty(ScreeningResultsPropertyName, out screeningResultsProperty, initialValueChooser.Choose((AmtasScreening x) => x.ScreeningResults));
        }

        /// <summary>
        /// Any stored version that is not exactly 1.0 throws FrameworkException, whether it is
        /// older or newer.
        /// </summary>
        private static IValueChooser<AmtasScreening> CreateValueChooser(IObjectSource objectSource)
        {
            var versionValueActual = SerializableUtil.ReadVersion(objectSource);
            if (versionValueActual != VersionValue)
            {
                throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
            }

            return new DeserializerValueChooser<AmtasScreening>(objectSource);
        }

        /// <summary>
        /// True when the factory reports that any of the six properties has changed since creation
        /// or the last ResetIsChanged.
        /// </summary>
        public bool IsChanged() => propertyFactory.IsChanged();

        public void ResetIsChanged() => propertyFactory.ResetIsChanged();

        /// <summary>
        /// Resolves a selector such as x =&gt; x.PassCriterion to the name under which the property
        /// is registered and serialized.
        /// </summary>
        private static string GetPropertyName(Expression<Func<AmtasScreening, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// A null serializer makes this a silent no-op. The properties are written before Name is
        /// set, and the version is written last.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer is null)
            {
                return;
            }

            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Static initializers run before any instance constructor, so CtorHelper never sees these
        /// names unset.
        /// </summary>
        public static readonly string ScreeningDateTimePropertyName = GetPropertyName((AmtasScreening x) => x.ScreeningDateTime);

        public static readonly string VersionPropertyName = GetPropertyName(x => x.Version);

        public static readonly string ScreeningLevelPropertyName = GetPropertyName(x => x.ScreeningLevel);

        public static readonly string PassCriterionPropertyName = GetPropertyName(x => x.PassCriterion);

        public static readonly string PredictedAccuracyPropertyName = GetPropertyName(x => x.PredictedAccuracy);

        public static readonly string ScreeningResultsPropertyName = GetPropertyName(x => x.ScreeningResults);

        private Property<DateTime> screeningDateTimeProperty;

        private Property<string> versionProperty;

        private Property<int> screeningLevelProperty;

        private Property<int> passCriterionProperty;

        private Property<PredictedAccuracy> predictedAccuracyProperty;

        /// <summary>
        /// Typed as IEnumerable so the public getter can return it as is; values assigned through
        /// the setter are List instances.
        /// </summary>
        private Property<IEnumerable<AmtasScreeningResult>> screeningResultsProperty;

        /// <summary>
        /// Created in CtorHelper, it owns all six properties and is released by Dispose.
        /// </summary>
        private PropertyFactory<AmtasScreening> propertyFactory;

        public void Dispose() => propertyFactory.Dispose();
    }
}
