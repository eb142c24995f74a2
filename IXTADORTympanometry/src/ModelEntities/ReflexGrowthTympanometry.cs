namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValbeLia.IxtadorCore.Domain;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Properties;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Properties;
    using Resources = ValbeLia.IxtadorTympanometry.Properties.Resources;

    #endregion Using Directives

    /// <summary>
    /// Represents a reflex growth which is a combination of multi reflexes with same activator.
    /// </summary>
    /// <seealso cref="ReflexThresholdTympanometry" />
    /// <seealso cref="IReflexGrowthTympanometry" />.
    /// <seealso cref="ITympanometry" />.
    public class ReflexGrowthTympanometry : ReflexThresholdTympanometry, IReflexGrowthTympanometry
    {
        /// <summary>
        ///     Moniker of this model
        /// </summary>
        public new const string Moniker = "ReflexGrowthTympanometry";

        /// <summary>
        /// The reflexes name
        /// </summary>
        public static readonly string ReflexesPropertyName = TypeUtil.GetPropertyName((ReflexGrowthTympanometry x) => x.Reflexes);

        /// <summary>
        ///     Represents this model's version
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// The reflexes property
        /// </summary>
        private Property<List<ReflexThresholdTympanometry>> reflexesProperty;

        /// <summary>
        ///     The property factory
        /// </summary>
        private PropertyFactory<ReflexGrowthTympanometry> propertyFactory;

        /// <summary>
        ///     Default constructor
        /// </summary>
        public ReflexGrowthTympanometry()
        {
            // A chooser with no source gives the properties their default initial values.
            CtorHelper(new DelegateValueChooser<ReflexGrowthTympanometry>(null));
        }

        /// <summary>
        ///     Copy constructor.
        /// </summary>
        /// <param name="other">
        ///     The ReflexGrowthTympanometry to copy from
        /// </param>
        public ReflexGrowthTympanometry(ReflexGrowthTympanometry other)
            : base(other)
        {
            // The argument is checked again here because the chooser reads reflexes from it.
            CtorHelper(new DelegateValueChooser<ReflexGrowthTympanometry>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        ///     Deserialization constructor.
        /// </summary>
        /// <param name="objectSource">
        ///     The source to read the values from
        /// </param>
        public ReflexGrowthTympanometry(IObjectSource objectSource)
            : base(objectSource)
        {
            CtorHelper(new DeserializerValueChooser<ReflexGrowthTympanometry>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public override bool IsEmpty
        {
            get
            {
                // A group counts as empty when it holds no reflexes, regardless of the copied
                // settings.
                return this.reflexesProperty.Value.Count < 1;
            }
        }

        /// <summary>
        /// Gets the reflexes.
        /// </summary>
        /// <value>
        /// The reflexes.
        /// </value>
        public IEnumerable<ReflexThresholdTympanometry> Reflexes
        {
            get
            {
                // Returns the live list typed as an enumerable; callers should change it only
                // through the Add and Remove methods so the shared settings stay in step.
                return this.reflexesProperty.Value;
            }
        }

        /// <summary>
        /// Gets the test description.
        /// </summary>
        /// <value>
        /// The test description.
        /// </value>
        public override string TestDescription
        {
            get
            {
                return string.Format(Resources.TestDescriptionPhrase, this.ProbeTone);
            }
        }

        /// <summary>
        /// Gets the entity identifier comparer.
        /// </summary>
        /// <value>
        /// The entity identifier comparer.
        /// </value>
        public static IComparer<ReflexGrowthTympanometry> EntityIdComparer
        {
            get
            {
                // A new comparer is created on each access.
                return new ReflexComparer<ReflexGrowthTympanometry>();
            }
        }

        /// <summary>
        /// Updates the properties.
        /// </summary>
        private void UpdateProperties()
        {
            // With no reflexes the shared settings are left as they were, so removing the last
            // reflex does not reset them.
            if (this.reflexesProperty.Value.Count < 1)
            {
                return;
            }

            // The group's shared settings always mirror the first reflex in the list, so
            // reordering or removing it changes what this instance reports.
            this.StimulusEarStatus = this.reflexesProperty.Value[0].StimulusEarStatus;
            this.Activator = this.reflexesProperty.Value[0].Activator;
            this.Ear = this.reflexesProperty.Value[0].Ear;
            this.ProbeTone = this.reflexesProperty.Value[0].ProbeTone;
            this.OriginatingDevice = this.reflexesProperty.Value[0].OriginatingDevice;
            this.InstrumentSerialNumber = this.reflexesProperty.Value[0].InstrumentSerialNumber;
            this.Timebase = this.reflexesProperty.Value[0].Timebase;

            var markedReflex = this.reflexesProperty.Value.FirstOrDefault(x => x.Marked);
        }

        /// <summary>
        /// Adds the reflex.
        /// </summary>
        /// <param name="reflex">The reflex.</param>
        public void AddReflex(ReflexThresholdTympanometry reflex)
        {
            // UpdateProperties runs after every add so the group reflects its first reflex; adding
            // to a non-empty list does not change the copied settings.
            this.reflexesProperty.Value.Add(reflex);
            this.UpdateProperties();
        }

        /// <summary>
        /// Adds the reflexes.
        /// </summary>
        /// <param name="reflexs">The reflexes.</param>
        public void AddReflexes(IEnumerable<ReflexThresholdTympanometry> reflexs)
        {
            this.reflexesProperty.Value.AddRange(reflexs);
            this.UpdateProperties();
        }

        /// <summary>
        /// Removes the reflex.
        /// </summary>
        /// <param name="reflex">The reflex.</param>
        public void RemoveReflex(ReflexThresholdTympanometry reflex)
        {
            // List.Remove drops only the first matching entry and does nothing if the reflex is
            // absent; either way the settings are refreshed from the new first reflex.
            this.reflexesProperty.Value.Remove(reflex);
            this.UpdateProperties();
        }

        /// <summary>
        /// Removes all reflexes.
        /// </summary>
        public void RemoveAllReflexes()
        {
            // Unlike the other mutators this does not call UpdateProperties, so the shared
            // settings keep the values copied from the former first reflex.
            this.reflexesProperty.Value.Clear();
        }

        /// <summary>
        /// Determines whether [is same kind] [the specified other].
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        ///   <c>true</c> if [is same kind] [the specified other]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsSameKind(IKind other)
        {
            // Requires the other kind to be a reflex growth as well as matching the base kind, so
            // a plain threshold reflex is never the same kind.
            ReflexGrowthTympanometry framework = other as ReflexGrowthTympanometry;
            return framework != null && base.IsSameKind(framework);
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override ITest Clone()
        {
            return new ReflexGrowthTympanometry(this);
        }

        /// <summary>
        /// Serializes the specified serializer.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer is silently ignored rather than raising an error.
            if (serializer == null)
            {
                return;
            }

            // Base values are written first, then this type's properties, and the name and version
            // are set last so they describe this type rather than the base.
            base.Serialize(serializer);

            this.propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///  <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var value = obj as ReflexGrowthTympanometry;
            // Two groups are equal only when the base fields and the reflexes held by the factory
            // both match; the reference check above short-circuits the identical case.
            return value != null && base.Equals(obj) && this.propertyFactory.Equals(value.propertyFactory);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            Type type = typeof(ReflexGrowthTympanometry);
            return $"{type.Name}: Entity Id = {this.EntityId}";
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Combines the same parts Equals compares, keeping equal instances hashing alike.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), this.propertyFactory);
        }

        /// <summary>
        /// Creates the state snapshot.
        /// </summary>
        /// <returns></returns>
        public override string CreateStateSnapshot()
        {
            // The base ToString is used rather than this type's override, which shows only the
            // EntityId.
            return base.ToString() + ", " + this.propertyFactory?.ToString();
        }

        /// <summary>
        /// Releases resources
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // The reflexes are owned by this group: each is disposed and then the list is emptied,
            // so they must not be used elsewhere afterwards.
            this.propertyFactory.Dispose();
            this.reflexesProperty.Value?.ForEach(reflex => reflex.Dispose());
            this.reflexesProperty.Value?.Clear();
        }

        /// <summary>
        /// Constructor helper
        /// </summary>
        /// <param name="initialValueChooser">Initial values to use for mandatory constructor data</param>
        private void CtorHelper(IValueChooser<ReflexGrowthTympanometry> initialValueChooser)
        {
            // The factory must exist before base.CtorHelper runs and before the reflexes property
            // is created, since CreateProperty registers the property with it and its change
            // callback.
            this.propertyFactory = new PropertyFactory<ReflexGrowthTympanometry>(this.OnPropertyChangedEvent);

            base.CtorHelper(initialValueChooser);

            // The chooser yields a null-backed value for the default constructor, the other
            // instance's reflexes for the copy constructor, and the stored value when
            // deserializing.
            this.propertyFactory.CreateProperty(ReflexesPropertyName, out this.reflexesProperty, initialValueChooser.Choose(x => x.Reflexes));
        }

        #region Entity Id Comparer Implementation

        /// <summary>
        /// Entity Id Comparer Implementation.
        /// </summary>
        private class EntityIdComparerImpl : IComparer<ReflexGrowthTympanometry>
        {
            #region IComparer<Reflex> Members

            /// <summary>
            /// Compares the specified x.
            /// </summary>
            /// <param name="x">X.</param>
            /// <param name="y">Y.</param>
            /// <returns></returns>
            public int Compare(ReflexGrowthTympanometry x, ReflexGrowthTympanometry y)
            {
                // Nulls sort before any instance and two nulls compare equal; otherwise ordering
                // is by EntityId alone.
                if ((x == null) && (y == null))
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                return x.EntityId.CompareTo(y.EntityId);
            }

            #endregion IComparer<Reflex> Members
        }

        #endregion Entity Id Comparer Implementation
    }
}
