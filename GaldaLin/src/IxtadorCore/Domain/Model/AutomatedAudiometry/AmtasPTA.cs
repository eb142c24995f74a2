/*
 * Holds one ear's side and its pure tone averages as two Property objects created by a shared
 * PropertyFactory. Each constructor passes a value chooser to CtorHelper: one with no source, one
 * that copies another instance, or one that reads from an object source once its version is
 * accepted. Serialization, change tracking and disposal are then all handed to the factory, so
 * CtorHelper must run before anything else touches the properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// An object that contains the pure tone averages of an ear.
    /// </para>
    /// </summary>
    public class AmtasPTA : IAmtasPTA, ICustomSerializable, IDisposable
    {
        #region Public Properties and Fields

        /// <summary>
        /// The names come from the property expressions and are the keys for both registration in
        /// CtorHelper and lookups through IsChanged(string).
        /// </summary>
        public static readonly string EarSidePropertyName = GetPropertyName(x => x.EarSide);
        public static readonly string PureToneAveragesPropertyName = GetPropertyName(x => x.PureToneAverages);

        public Ear EarSide
        {
            get { return earSideProperty.Value; }
            set { earSideProperty.Value = value; }
        }

        public IEnumerable<PtaValue> PureToneAverages
        {
            // The getter returns the stored list itself, typed as IEnumerable, not a copy.
            get { return pureToneAveragesProperty.Value; }
            // The setter copies the sequence into a new list, so a deferred query is evaluated
            // once here and later changes to the caller's collection do not reach the stored
            // value; for example, after setting a three-item array, replacing one of its elements
            // leaves the stored list with the original three. Null stays null and does not become
            // an empty list.
            set { pureToneAveragesProperty.Value = value == null ? null : new List<PtaValue>(value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        ///<para>
        /// Class constructor.
        /// </para>
        /// </summary>
        public AmtasPTA()
        {
            CtorHelper(new DelegateValueChooser<AmtasPTA>(null));
        }

        /// <summary>
        ///<para>
        /// Class constructor.
        /// </para>
        /// </summary>
        /// <param name="other">
        /// <para>
        /// A <see cref="AmtasPTA"/>
        /// from which to copy the current configuration values.
        /// </para>
        /// </param>
        public AmtasPTA(AmtasPTA other)
        {
            // Rejects a null other before any property is built; the values are then picked from
            // other through the chooser.
            CtorHelper(new DelegateValueChooser<AmtasPTA>(
                ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        #endregion

        #region ISerializable, ICustomSerializable Support

        public AmtasPTA(IObjectSource objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<AmtasPTA> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<AmtasPTA>();
            propertyFactory.CreateProperty(EarSidePropertyName, out earSideProperty,
                initialValueChooser.Choose(x => x.EarSide));
            // The chosen value goes straight to CreateProperty, not through the setter, so it is
            // not copied into a new list here.
            propertyFactory.CreateProperty(PureToneAveragesPropertyName, out pureToneAveragesProperty,
                initialValueChooser.Choose(x => x.PureToneAverages));
        }

        private static IValueChooser<AmtasPTA> CreateValueChooser(IObjectSource objectSource)
        {
            // Any version string other than exactly "1.0", older or newer, throws with the
            // newer-data phrase and the Moniker.
            if (objectSource.ReadVersion() == VersionValue)
            {
                return new DeserializerValueChooser<AmtasPTA>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public void Serialize(ISerializer serializer)
        {
            // A null serializer is skipped without error.
            if (serializer == null)
                return;

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            // The version written here is the one CreateValueChooser requires when reading.
            serializer.WriteVersion(VersionValue);
        }

        #endregion

        #region IChanged Support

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
            propertyFactory.Dispose();
        }

        #endregion

        #region Helpers

        private static string GetPropertyName(Expression<Func<AmtasPTA, object>>
            propertyExpression)
        {
            return propertyExpression.GetPropertyName();
        }

        #endregion

        #region Private Properties and Fields

        public const string Moniker = "AmtasPTA";
        public const string VersionValue = "1.0";

        private Property<Ear> earSideProperty;
        /// <summary>
        /// Declared over IEnumerable, though values set through the public property are stored as a
        /// List or null.
        /// </summary>
        private Property<IEnumerable<PtaValue>> pureToneAveragesProperty;
        private PropertyFactory<AmtasPTA> propertyFactory;

        #endregion
    }
}
