using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public class MultiHzResonanceTympanometry : MultiHzStandardTympanometry
    {
        #region Variables

        /// <summary>
        /// Moniker of <see cref="MultiHzResonanceTympanometry"/> entiry.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public const string Moniker = "MultiHzResonanceTympanometry";

        /// <summary>
        /// Version of Tympanogram.
        /// This can be used during Deserialize to see if a newer class incompatible with an older class
        /// is attempting to Deserialize.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Create properties for this entity
        /// </summary>
        private PropertyFactory<MultiHzResonanceTympanometry> propertyFactory;

        #endregion Variables

        /// <summary>
        /// Default constructor
        /// </summary>
        public MultiHzResonanceTympanometry()
        {
            CtorHelper(new DelegateValueChooser<MultiHzResonanceTympanometry>(null));
            // The subtype is set after CtorHelper on every path, so a subtype read from the base
            // or from stored data is always replaced with Resonance.
            MultiHzSubTestType = MultiHzSubTestType.Resonance;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"> other value</param>
        public MultiHzResonanceTympanometry(MultiHzResonanceTympanometry other) : base(other)
        {
            // A null source is rejected here, after the base copy constructor has already run with
            // it.
            CtorHelper(new DelegateValueChooser<MultiHzResonanceTympanometry>
                (ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
            MultiHzSubTestType = MultiHzSubTestType.Resonance;
        }

        /// <summary>
        /// Custom-Deserialization constructor.
        /// </summary>
        /// <param name="objectSource">deserialization source for object</param>
        public MultiHzResonanceTympanometry(IObjectSource objectSource) : base(objectSource)
        {
            CtorHelper(CreateValueChooser
                (ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
            MultiHzSubTestType = MultiHzSubTestType.Resonance;
        }

        /// <summary>
        /// Helper <see cref="MultiHzResonanceTympanometry"/> Constructors
        /// </summary>
        /// <param name="initialValueChooser">
        /// object used to choose the constructor to handle initialization
        /// </param>
        private void CtorHelper(IValueChooser<MultiHzResonanceTympanometry> initialValueChooser)
        {
            // The property factory is created before the base helper runs, because the base helper
            // uses the value chooser to set up state and property changes must already be routed
            // to OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<MultiHzResonanceTympanometry>(OnPropertyChangedEvent);
            base.CtorHelper(initialValueChooser);
        }

        /// <summary>
        /// Display Name for this test class
        /// </summary>
        public override string TestDescription => string.Format(
                                                                 Resources
                                                                    .MultiHzResonanceTestDescriptionPhrase);

        /// <summary>
        /// Gets whether this <see cref="MultiHzResonanceTympanometry"/> is sufficient data to render a curve.
        /// </summary>
        public override bool IsEmpty => false;

        /// <summary>
        /// Answer whether self is analogous to other.
        /// </summary>
        /// <param name="other">other Kind to compare against</param>
        /// <returns>whether self is analogous to other</returns>
        public override bool IsSameKind(IKind other)
        {
            // Two tests are the same kind only when both are resonance tests on the same ear with
            // an equal probe tone; a standard multi-frequency test on the same ear does not match.
            return other is MultiHzResonanceTympanometry resonanceTympanometry
                   && Ear.Equals(resonanceTympanometry.Ear)
                   && resonanceTympanometry.MultiHzProbeTone.Equals(MultiHzProbeTone);
        }

        /// <summary>
        /// Return a deep copy of self.
        /// </summary>
        /// <returns>a deep copy of self</returns>
        public override ITest Clone()
        {
            // The copy goes through the copy constructor, so it is also typed as a Resonance test.
            return new MultiHzResonanceTympanometry(this);
        }

        /// <summary>
        /// Serialize this object
        /// </summary>
        /// <param name="serializer">an instance of <see cref="ISerializer"/> interface.</param>
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing and raises no error.
            if (serializer == null)
            {
                return;
            }

            // Base state is written first, then this class's properties, and the moniker and
            // version come last so they tag the finished record.
            base.Serialize(serializer);
            propertyFactory.Serialize(serializer);

            // The name written here is what CreateValueChooser's caller uses to pick this class
            // when loading.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Helper called by Framework.Deserialize.
        /// It is private so can't be called outside of 'Deserialize'.
        /// </summary>     
        /// <param name="objectSource">serializer for the object</param>
        /// <returns>The appropriate value chooser to be used to create state</returns>        
        private static DeserializerValueChooser<MultiHzResonanceTympanometry> CreateValueChooser(
            IObjectSource objectSource)
        {
            // Only an exact match with VersionValue is accepted; any other stored version,
            // including a missing one, makes this method throw rather than guess at the layout.
            objectSource.Choose("Version", out string version);
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<MultiHzResonanceTympanometry>(objectSource);
            }

            // Data tagged with a different version is refused with the framework's newer-data
            // phrase, so a change to the saved layout needs VersionValue raised here and a branch
            // kept for the old value.
            throw new
                FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        /// <summary>
        /// Perform application-defined tasks associated with freeing, releasing, or resetting unmanaged
        /// resources.
        /// </summary>
        public override void Dispose()
        {
            // The base is released before this class's property factory.
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
