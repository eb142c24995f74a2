/*
 * Holds one ear's automated screening result as six tracked properties: ear side, percent, score,
 * screening data list, report text and total. Each constructor sends a value chooser to
 * CtorHelper, which supplies starting values: from no source for the default constructor, from
 * another instance for the copy constructor, or from data that passed the version check. The
 * PropertyFactory built there owns every property, so change tracking, serialization and disposal
 * all go through it. Serialize writes the properties, then the moniker and version, and the
 * IObjectSource constructor reads that version back.
 */
using System;
using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
    public class AmtasScreeningResult : IScreeningResult, ICustomSerializableEx, ISerializable, IChanged, IDisposable
    {
        public AmtasScreeningResult()
        {
            // Passing null as the chooser's source is what separates this from the copy
            // constructor, which passes the verified other instance.
            CtorHelper(new DelegateValueChooser<AmtasScreeningResult>(null));
        }

        /// <summary>Construct from another object; this acts as a copy constructor.</summary>
        public AmtasScreeningResult(AmtasScreeningResult other)
        {
            // The other instance is verified as a mandatory argument before the chooser is built,
            // so no property lambda reads from an unverified source.
            CtorHelper(new DelegateValueChooser<AmtasScreeningResult>(
                           ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>Construct from an object source such as deserialization data.</summary>
        public AmtasScreeningResult(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// The factory is created first because each property is created through it and handed back
        /// through an out field. Each lambda names the property whose starting value the chooser
        /// supplies, so one helper serves all three constructors.
        /// </summary>
        private void CtorHelper(IValueChooser<AmtasScreeningResult> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<AmtasScreeningResult>();

            propertyFactory.CreateProperty(
                EarSidePropertyName,
                out earSideProperty,
                initialValueChooser.Choose(x => x.EarSide));
            propertyFactory.CreateProperty(
                PercentPropertyName,
                out percentProperty,
                initialValueChooser.Choose(x => x.Percent));
            propertyFactory.CreateProperty(
                ScorePropertyName,
                out scoreProperty,
                initialValueChooser.Choose(x => x.Score));
            propertyFactory.CreateProperty(ScreeningDatasPropertyName,
                out screenDatasProperty,
                initialValueChooser.Choose(x => x.ScreeningDataList));
            propertyFactory.CreateProperty(
                ScreeningReportPropertyName,
                out screeningReportProperty,
                initialValueChooser.Choose(x => x.ScreeningReport));
            propertyFactory.CreateProperty(
                TotalPropertyName,
                out totalProperty,
                initialValueChooser.Choose(x => x.Total));
        }

        /// <summary>
        /// Only data whose stored version equals VersionValue ("1.0") exactly gets a deserializing
        /// chooser. Any other version, older or newer, throws FrameworkException with the
        /// newer-data phrase and the moniker.
        /// </summary>
        private static IValueChooser<AmtasScreeningResult> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<AmtasScreeningResult>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public Ear EarSide
        {
            get => earSideProperty.Value;
            set => earSideProperty.Value = value;
        }

        public int Percent
        {
            get => percentProperty.Value;
            set => percentProperty.Value = value;
        }

        public string Score
        {
            get => scoreProperty.Value;
            set => scoreProperty.Value = value;
        }

        public IEnumerable<AmtasScreeningData> ScreeningDataList
        {
            get => screenDatasProperty.Value;
            set => screenDatasProperty.Value = value;
        }

        public string ScreeningReport
        {
            get => screeningReportProperty.Value;
            set => screeningReportProperty.Value = value;
        }

        public int Total
        {
            get => totalProperty.Value;
            set => totalProperty.Value = value;
        }

        /// <summary>
        /// Returns the factory's change state, so it covers the properties created in CtorHelper;
        /// ResetIsChanged clears that state through the same factory.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Turns an expression such as x =&gt; x.Total into its name through TypeUtil; the static
        /// name fields below are built this way and used as keys in CtorHelper.
        /// </summary>
        private static string GetPropertyName(
            System.Linq.Expressions.Expression<Func<AmtasScreeningResult, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void Serialize(ISerializer serializer)
        {
            // A null serializer makes this method do nothing rather than fail.
            if (serializer == null)
            {
                return;
            }

            // Properties are written first; the moniker and version follow, and CreateValueChooser
            // checks that version when the data is read back.
            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        #region IDisposable Members

        public void Dispose()
        {
            propertyFactory.Dispose();
        }

        #endregion IDisposable Members

        /// <summary>
        /// Written as the serializer name and passed with the version error raised in
        /// CreateValueChooser.
        /// </summary>
        public const string Moniker = "AmtasScreeningResult";

        /// <summary>
        /// Must match the version that CreateValueChooser compares against, so changing it makes
        /// data written with "1.0" fail that check.
        /// </summary>
        public const string VersionValue = "1.0";
        /// <summary>
        /// These are static readonly, so they are computed before any instance constructor runs and
        /// CtorHelper can use them as property keys.
        /// </summary>
        public static readonly string EarSidePropertyName = GetPropertyName(x => x.EarSide);

        public static readonly string PercentPropertyName = GetPropertyName(x => x.Percent);

        public static readonly string ScorePropertyName = GetPropertyName(x => x.Score);

        public static readonly string ScreeningDatasPropertyName = GetPropertyName(x => x.ScreeningDataList);

        public static readonly string
            ScreeningReportPropertyName = GetPropertyName(x => x.ScreeningReport);

        public static readonly string TotalPropertyName = GetPropertyName(x => x.Total);
        private Property<Ear> earSideProperty;
        private Property<int> percentProperty;
        private Property<string> scoreProperty;
        private Property<IEnumerable<AmtasScreeningData>> screenDatasProperty;
        private Property<string> screeningReportProperty;
        private Property<int> totalProperty;
        /// <summary>
        /// Owns all six properties; it must exist before any of them is created, and it is disposed
        /// with this object.
        /// </summary>
        private PropertyFactory<AmtasScreeningResult> propertyFactory;
    }
}
