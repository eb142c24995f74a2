#region Namespaces

using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Properties = ValbeLia.GaldaLin.Properties;
using TestType = ValbeLia.GaldaLin.Domain.Model.TestType;

#endregion Namespaces

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    /// <summary>
    ///     <p>A class that holds speech related data.</p>
    /// </summary>
    /// <remarks>
    ///     <para>See description on <see cref="ISpeechAudiometry"/> for details</para>
    /// </remarks>
    /// <seealso cref="Audiometry"/>
    /// <seealso cref="ISpeechAudiometry"/>
    /// <seealso cref="Audiometry"/>
    [Obsolete("SpeechAudiometry has been deprecated. Please investigate the use of Speech instead.")]
    public partial
        class SpeechAudiometry
        : Audiometry, ISpeechAudiometry
    {
        #region Construction and Finalization

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public SpeechAudiometry()
        {
            // A null source gives the value chooser nothing to copy from, so properties start at
            // their default values.
            CtorHelper(new DelegateValueChooser<ISpeechAudiometry>(null));
        }

        /// <summary>
        ///     <p>The copy constructor.</p>
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         Be aware that this constructor performs a shallow
        ///         copy. In order to get a deep copy, use Clone()
        ///         adll Clone() will return a strongly typed SpeechAudiometry instance.
        ///    </para>
        /// </remarks>
        /// <param name="other">An instance to copy data from</param>
        /// <exception cref="ArgumentNullException">other is null</exception>
        public SpeechAudiometry(ISpeechAudiometry other)
            : base(other)
        {
            // A null argument throws before any property is created, matching the documented
            // ArgumentNullException.
            CtorHelper(new DelegateValueChooser<ISpeechAudiometry>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        ///     <p>The framework constructor.</p>
        /// </summary>
        /// <param name="objectSource"><see cref="IObjectSource"/> from where this instance is restored from</param>
        /// <exception cref="ArgumentNullException">objectSource is null</exception>
        /// <exception cref="FrameworkException">Stored properties are newer than this class' version</exception>
        public SpeechAudiometry(IObjectSource objectSource)
            : base(objectSource)
        {
            // Reading the stored version chooses between the current reader and the 1.0 upgrade
            // path before any property is read.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<ISpeechAudiometry> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<SpeechAudiometry>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(SpeechAudiometryDetailsPropertyName, out speechAudiometryDetailsProperty,
                initialValueChooser.Choose(x => x.SpeechAudiometryDetails));
            propertyFactory.CreateProperty(PresentationPropertyName, out presentationProperty,
                initialValueChooser.Choose(x => x.Presentation));
        }

        private static DeserializerValueChooser<ISpeechAudiometry> CreateValueChooser(IObjectSource objectSource)
        {
            string version = SerializableUtil.ReadVersion(objectSource);

            if (version == VersionValue)
            {
                return new DeserializerValueChooser<ISpeechAudiometry>(objectSource);
            }
            if (version == null || version == "1.0")
            {
                // An explicit "1.0", or no version string (data written before versioning, treated
                // as 1.0), is upgraded through the converter rather than read directly.
                return new Version10ToVersion11(objectSource);
            }
            // Any version other than the current one or none is rejected, so data written by a
            // newer build fails loudly instead of being half read.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Properties.Resources.SpeechAudiometeryPhrase);
        }

        private class Version10ToVersion11 : DeserializerValueChooser<ISpeechAudiometry>
        {
            //---------------------------------------------------------------
            // constants
            //-------------------------------------------------------------- 
            private const string OldVersion = "1.0";

            //---------------------------------------------------------------
            // constructors
            //--------------------------------------------------------------- 

            public Version10ToVersion11(IObjectSource objectSource)
                : base(objectSource)
            {
                ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

                string version = SerializableUtil.ReadVersion(objectSource);

                // Both a missing version and an explicit "1.0" are accepted here; anything else
                // cannot be upgraded by this converter.
                if(version != null && version != OldVersion)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Properties.Resources.SpeechAudiometeryPhrase);
                }
            }

            //---------------------------------------------------------------
            // methods
            //---------------------------------------------------------------
            /// <see cref="IValueChooser"/>
            public override Func<string, List<TResult>> Choose<TResult>(Func<ISpeechAudiometry, IEnumerable<TResult>> f)
            {
                Func<string, List<TResult>> choose = base.Choose(f);

                return delegate(string name)
                       {
                           // Data saved as 1.0 stored the details under a different name, so a
                           // request for the current details property is answered from the old
                           // name instead.
                           if ((SpeechAudiometryDetailsPropertyName == name))
                           {
                               // All values stored under the old name are gathered, so older data
                               // with several details still loads every one of them.
                               return ChooseAll<TResult>(names);
                           }
                           return choose(name);
                       };
            }

            //----------------------------------------------------------------
            // pseudo constants
            //---------------------------------------------------------------- 
            private static readonly string[] names = new[] {"SpeechAudiometryDetail"};
        }

        #endregion Construction and Finalization

        #region Types and Constants

        /// <summary>
        ///     <p>The name under which this type is serialized.</p>
        /// </summary>
        public const string Moniker = "SpeechAudiometry";

        /// <summary>
        /// Raising this requires a converter from "1.1" in CreateValueChooser, or data saved now
        /// will be refused as newer.
        /// </summary>
        private const string VersionValue = "1.1";

        private PropertyFactory<SpeechAudiometry> propertyFactory;

        private Property<List<SpeechAudiometryDetail>> speechAudiometryDetailsProperty;

        private Property<Presentation> presentationProperty;

        /// <summary>
        ///     <p>The property name of <see cref="Presentation"/>.</p>
        /// </summary>
        /// <seealso cref="Property{TValue}.Name" />
        public static readonly string PresentationPropertyName
            = GetPropertyName(x => x.Presentation);

        /// <summary>
        ///     <p>The property name of <see cref="SpeechAudiometryDetails"/>.</p>
        /// </summary>
        /// <seealso cref="Property{TValue}.Name" />
        public static readonly string SpeechAudiometryDetailsPropertyName
            = GetPropertyName(x => x.SpeechAudiometryDetails);

        #endregion Types and Constants

        #region Methods

        #region ISpeechAudiometry Members

        /// <summary>
        ///     <p>The property <see cref="Presentation"/> represents the presentation of Speech Recognition testing related data</p>
        ///     <para>
        ///         A Speech audiometry <see cref="Presentation">Presentation</see>
        ///         may or may not be associated with a speech
        ///         audiometry.
        ///     </para>
        /// </summary>
        /// <seealso cref="Presentation"/>
        public Presentation Presentation
        {
            get { return presentationProperty.Value; }
            set { presentationProperty.Value = value; }
        }

        /// <summary>
        ///     <p>The collection containing the speech audiometry.</p>
        /// </summary>
        public IEnumerable<SpeechAudiometryDetail> SpeechAudiometryDetails
        {
            get { return speechAudiometryDetailsProperty.Value; }
        }

        /// <summary>
        ///     Clone this Speech Audiometry.
        /// </summary>
        /// <returns></returns>
        public override ITest Clone()
        {
            // The copy constructor performs a shallow copy, so the clone may share detail
            // instances with this object.
            return new SpeechAudiometry(this);
        }

        #endregion ISpeechAudiometry Members

        #region ISpeechAudiometry Members

        /// <seealso cref="ISpeechAudiometry.TestType"/>
        public override TestType TestType
        {
            get
            {
                return TestType.Speech;
            }
        }

        /// <seealso cref="Audiometry.IsEmpty"/>
        public override bool IsEmpty
        {
            get
            {
                // All is true for an empty list, so a test with no details and no presentation
                // counts as empty.
                bool detailIsEmpty = speechAudiometryDetailsProperty.Value.All(speechAudiometryDetail => speechAudiometryDetail.IsEmpty());
                return presentationProperty.Value == null && detailIsEmpty;
            }
        }

        /// <summary>
        ///     Add a single detail.
        /// </summary>
        /// <param name="speechAudiometryDetail"></param>
        public void Add(SpeechAudiometryDetail speechAudiometryDetail)
        {
            // A null detail is ignored rather than rejected.
            if(speechAudiometryDetail == null)
            {
                return;
            }

            // The list is copied and the property assigned a new list, so the property sees a new
            // value and change tracking records it; mutating the stored list in place would skip
            // that.
            List<SpeechAudiometryDetail> updatedDetails = ObjectUtil.Clone(speechAudiometryDetailsProperty.Value);

            // The same instance added twice is ignored, comparing by reference rather than by
            // equality, so an equal but distinct detail still replaces the existing one.
            if(updatedDetails.Contains(speechAudiometryDetail, new ReferenceComparer<SpeechAudiometryDetail>()))
            {
                return;
            }
            // At most one detail per ear is kept: an earlier detail for the same ear is dropped
            // before the new one is appended.
            updatedDetails.RemoveAll(delegate(SpeechAudiometryDetail a)
                          {
                              return a.Ear == speechAudiometryDetail.Ear;
                          });
            updatedDetails.Add(speechAudiometryDetail);
            speechAudiometryDetailsProperty.Value = updatedDetails;
        }

        /// <summary>
        ///     Adds a collection of speech audiometric information
        /// </summary>
        /// <param name="speechAudiometryDetails">speech audiometric details</param>
        public void Add(IEnumerable<SpeechAudiometryDetail> speechAudiometryDetails)
        {
            // A null collection is ignored rather than rejected.
            if(speechAudiometryDetails == null)
            {
                return;
            }

            ReferenceComparer<SpeechAudiometryDetail> comparer = new ReferenceComparer<SpeechAudiometryDetail>();
            bool anyAdded = false;
            List<SpeechAudiometryDetail> updatedDetails = ObjectUtil.Clone(speechAudiometryDetailsProperty.Value);
            foreach (SpeechAudiometryDetail speechAudiometryDetail in speechAudiometryDetails)
            {
                if (updatedDetails.Contains(speechAudiometryDetail, comparer))
                {
                    continue;
                }

                anyAdded = true;

                // Copied into a local so the delegate captures this iteration's detail.
                SpeechAudiometryDetail detail = speechAudiometryDetail;

                // Replacement also applies between items of the input itself: if two new details
                // share an ear, the later one wins.
                updatedDetails.RemoveAll(delegate(SpeechAudiometryDetail a)
                              {
                                  return a.Ear == detail.Ear;
                              });
                updatedDetails.Add(speechAudiometryDetail);
            }

            // The property is assigned only when something new was added, so an empty input or one
            // made only of already present instances leaves the change state untouched.
            if(anyAdded)
            {
                speechAudiometryDetailsProperty.Value = updatedDetails;
            }
        }

        /// <see cref="IAudiometry.IsSameKind(IKind)"/>
        public override bool IsSameKind(IKind other)
        {
            // Any SpeechAudiometry, including subclasses, counts as the same kind regardless of
            // its data.
            return other is SpeechAudiometry;
        }

        #endregion ISpeechAudiometry Members

        #region ITest Members

        /// <see cref="ITest.TestDescription"/>
        public override string TestDescription
        {
            get
            {
                return Properties.Resources.SpeechAudiometeryPhrase;
            }
        }

        #endregion ITest Members

        #region ISerializable Members

        /// <see cref="ISerializable"/>
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing and raises no error.
            if(serializer == null)
            {
                return;
            }

            // Base state is written first, then this type's properties, then the name and version
            // that CreateValueChooser checks when reading back.
            base.Serialize(serializer);

            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            // The version written here must equal VersionValue for the direct read path to be
            // taken on load.
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        #endregion ISerializable Members

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<SpeechAudiometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <see cref="ValbeLia.IxtadorCore.Domain.Model.INotifyModified"/>
        /// <seealso cref="ValbeLia.IxtadorCore.Domain.Model.INotifyModified.IsChanged()"/>
        public override bool IsChanged()
        {
            //---------------------------------------------------------------
            // As soon as one is dirty, the others will be too.
            // This is because upon changing one property, the client needs to refresh all.
            // Here we only need to iterate ourselves.
            //---------------------------------------------------------------
            return base.IsChanged() || propertyFactory.IsChanged();
        }

        /// <see cref="ValbeLia.IxtadorCore.Domain.Model.INotifyModified.IsChanged(string)"/>
        public override bool IsChanged(string propertyName)
        {
            //---------------------------------------------------------------
            // As soon as one is dirty, the others will be too.
            // This is because upon changing one property, the client needs to refresh all.
            // Here we only need to iterate ourselves.
            //---------------------------------------------------------------

            return base.IsChanged(propertyName) || propertyFactory.IsChanged(propertyName);
        }

        /// <see cref="ValbeLia.IxtadorCore.Domain.Model.INotifyModified.ResetIsChanged()"/>
        public override void ResetIsChanged()
        {
            // Both the base and this type's properties must be reset, otherwise IsChanged would
            // keep reporting this type's edits.
            base.ResetIsChanged();

            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        ///     Searches the collection of <see cref="SpeechAudiometryDetails"/>
        ///     <paramref name="predicate"/> for the first <see cref="SpeechAudiometryDetails"/> 
        ///     that contains the conditions; if none exists, <code>null/Nothing</code> (<code>Nothing</code>
        ///     in Visual Basic) is returned.
        /// </summary>
        /// <param name="predicate">The predicate</param>
        /// <returns>en empty collection or the first <see cref="SpeechAudiometryDetails"/> that 
        ///     that contains the conditions.</returns>
        public SpeechAudiometryDetail Find(Predicate<SpeechAudiometryDetail> predicate)
        {
            // A null predicate yields null rather than throwing; otherwise the first match in
            // stored order, or null.
            return predicate == null ? null : speechAudiometryDetailsProperty.Value.Find(predicate);
        }

        /// <summary>
        ///     Searches the collection of <see cref="SpeechAudiometryDetail"/>
        ///     <paramref name="predicate"/> for <see cref="SpeechAudiometryDetails"/> that 
        ///     that contains the conditions.
        /// </summary>
        /// <param name="predicate">The predicate</param>
        /// <returns>en empty collection or <see cref="SpeechAudiometryDetails"/> that contains the conditions.</returns>
        public List<SpeechAudiometryDetail> FindAll(Predicate<SpeechAudiometryDetail> predicate)
        {
            // A null predicate yields an empty list rather than throwing.
            return predicate != null 
                       ? speechAudiometryDetailsProperty.Value.FindAll(predicate) 
                       : new List<SpeechAudiometryDetail>();
        }

        #endregion Methods

        #region Overriden methods defined in Object

        /// <seealso cref="object.Equals(object)"/>
        public override bool Equals(object obj)
        {
            if(ReferenceEquals(this, obj))
            {
                return true;
            }

            SpeechAudiometry other = obj as SpeechAudiometry;

            // Both the base state and every property held by the factory must match for two
            // instances to be equal.
            return other != null && base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
        }

        /// <seealso cref="object.ToString()"/>
        public override string ToString()
        {
            return base.ToString() + ", " + propertyFactory;
        }

        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // Uses only the base hash, which stays consistent with Equals because equal objects
            // also have equal base state.
            return base.GetHashCode();
        }

        #endregion Overriden methods defined in Object

        #region IDispoable Members

        /// <summary>
        ///     Clean up.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // The factory owns this type's properties and is disposed after the base.
            propertyFactory.Dispose();
        }

        #endregion IDispoable Members
    }
}
