/*
 * Holds five classification values for one ear's audiogram, each kept in a Property object that a
 * shared PropertyFactory creates and tracks. All three constructors go through CtorHelper with a
 * value chooser: one with no source, one that copies another instance, or one that reads from an
 * object source after its version check. The factory then handles serialization, change tracking
 * and disposal, so CtorHelper has to run before any accessor or any of these methods.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///<para>
    /// An object that contains automatically generated AMCLASS audiogram classification properties.
    /// </para>
    /// </summary>
    public class AmclassAudiogramClassification : ICustomSerializableEx, IDisposable
    {
        #region Public Properties and Fields

        /// <summary>
        /// Each name is taken from a lambda over the property, not typed as a string, so the key
        /// follows a rename; these statics are set before any constructor runs and are the keys
        /// that CtorHelper registers and that IsChanged(string) looks up.
        /// </summary>
        public static readonly string EarSidePropertyName = GetPropertyName(x => x.EarSide);
        public static readonly string SeverityPropertyName = GetPropertyName(x => x.Severity);
        public static readonly string ClassificationPropertyName = GetPropertyName(x => x.Classification);
        public static readonly string SiteOfLesionPropertyName = GetPropertyName(x => x.SiteOfLesion);
        public static readonly string BilateralSymmetryPropertyName = GetPropertyName(x => x.BilateralSymmetry);

        /// <summary>
        /// Each accessor reads or writes through its Property object rather than a plain field;
        /// every shown constructor calls CtorHelper, so these objects exist before any accessor
        /// runs.
        /// </summary>
        public Ear EarSide
        {
            get { return earSideProperty.Value; }
            set { earSideProperty.Value = value; }
        }

        public AmtasSeverity Severity
        {
            get { return severityProperty.Value; }
            set { severityProperty.Value = value; }
        }

        public AmtasHearingClassification Classification
        {
            get { return classificationProperty.Value; }
            set { classificationProperty.Value = value; }
        }

        public AmtasSiteOfLesion SiteOfLesion
        {
            get { return siteOfLesionProperty.Value; }
            set { siteOfLesionProperty.Value = value; }
        }

        public AmtasBilateralSymmetry BilateralSymmetry
        {
            get { return bilateralSymmetryProperty.Value; }
            set { bilateralSymmetryProperty.Value = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        ///<para>
        /// Class constructor.
        /// </para>
        /// </summary>
        public AmclassAudiogramClassification()
        {
            // The chooser gets null as its source, unlike the copy constructor, which gives it the
            // instance to copy from.
            CtorHelper(new DelegateValueChooser<AmclassAudiogramClassification>(null));
        }

        /// <summary>
        ///<para>
        /// Class constructor.
        /// </para>
        /// </summary>
        /// <param name="other">
        /// <para>
        /// A <see cref="AmclassAudiogramClassification"/>
        /// from which to copy the current configuration values.
        /// </para>
        /// </param>
        public AmclassAudiogramClassification(AmclassAudiogramClassification other)
        {
            // A null other is rejected by the argument check before the factory or any property is
            // created.
            CtorHelper(new DelegateValueChooser<AmclassAudiogramClassification>(
                ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        #endregion

        #region ISerializable, ICustomSerializableEx Support

        public AmclassAudiogramClassification(IObjectSource objectSource)
        {
            // The version is read and checked before CtorHelper runs, so an unsupported source
            // throws before any factory or property exists.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Builds the factory first, then registers each property under its name constant with the
        /// initial value the chooser picks for it; adding a property to the class needs a field, a
        /// name constant and a line here.
        /// </summary>
        private void CtorHelper(IValueChooser<AmclassAudiogramClassification> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<AmclassAudiogramClassification>();
            propertyFactory.CreateProperty(EarSidePropertyName, out earSideProperty,
                initialValueChooser.Choose(x => x.EarSide));
            propertyFactory.CreateProperty(SeverityPropertyName, out severityProperty,
                initialValueChooser.Choose(x => x.Severity));
            propertyFactory.CreateProperty(ClassificationPropertyName, out classificationProperty,
                initialValueChooser.Choose(x => x.Classification));
            propertyFactory.CreateProperty(SiteOfLesionPropertyName, out siteOfLesionProperty,
                initialValueChooser.Choose(x => x.SiteOfLesion));
            propertyFactory.CreateProperty(BilateralSymmetryPropertyName, out bilateralSymmetryProperty,
                initialValueChooser.Choose(x => x.BilateralSymmetry));
        }

        private static IValueChooser<AmclassAudiogramClassification> CreateValueChooser(IObjectSource objectSource)
        {
            // Only an exact match with VersionValue is accepted: data marked "1.0" loads, while
            // "1.1" or any other string throws with the newer-data phrase and the Moniker.
            if (objectSource.ReadVersion() == VersionValue)
            {
                return new DeserializerValueChooser<AmclassAudiogramClassification>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored without raising an error.
            if (serializer == null)
                return;

            // The property values are written first, then the Moniker and the VersionValue that
            // CreateValueChooser compares on reading.
            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }

        #endregion

        #region IChanged Support

        /// <summary>
        /// Change state is kept only in the factory; IsChanged(string) takes one of the name
        /// constants above, such as SeverityPropertyName.
        /// </summary>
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

        #region IDisposable Support

        public void Dispose()
        {
            // Disposal goes to the factory, which created and registered every Property object
            // held below.
            propertyFactory.Dispose();
        }

        #endregion

        #region Helpers

        private static string GetPropertyName(Expression<Func<AmclassAudiogramClassification, object>>
            propertyExpression)
        {
            return propertyExpression.GetPropertyName();
        }

        #endregion

        #region Private Properties and Fields

        public const string Moniker = "AmclassAudiogramClassification";
        public const string VersionValue = "1.0";

        /// <summary>
        /// One field per public property; each is assigned through the out parameter in CtorHelper.
        /// </summary>
        private Property<Ear> earSideProperty;
        private Property<AmtasSeverity> severityProperty;
        private Property<AmtasHearingClassification> classificationProperty;
        private Property<AmtasSiteOfLesion> siteOfLesionProperty;
        private Property<AmtasBilateralSymmetry> bilateralSymmetryProperty;
        private PropertyFactory<AmclassAudiogramClassification> propertyFactory;

        #endregion
    }
}
