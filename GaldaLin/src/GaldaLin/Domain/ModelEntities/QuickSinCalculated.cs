namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    using System;
    using System.Linq.Expressions;
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;

    /// <summary>
    /// Holds the right, left and both-ears results. All three are factory properties, so each one
    /// is serialized, compared and change-tracked.
    /// </summary>
    public class QuickSinCalculated : NotifyPropertyChanged, IQuickSinCalculated, ICustomSerializable, IDisposable
    {
        /// <summary>
        /// The moniker for the serialized object
        /// </summary>
        public const string Moniker = "QuickSinCalculated";

        /// <summary>
        /// Version String for this class
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// The property factory for this object. This handles all of the reads and writes to the properties in the object
        /// while preserving the NotifyPropetyChanged behavior needed for data binding.
        /// </summary>
        private PropertyFactory<QuickSinCalculated> propertyFactory;

        /// <summary>
        /// right ear values
        /// </summary>
        private Property<QuickSinEar> rightEarProperty;

        /// <summary>
        /// left ear values
        /// </summary>
        private Property<QuickSinEar> leftEarProperty;

        /// <summary>
        /// the both ear vlaues
        /// </summary>
        private Property<QuickSinEar> bothEarProperty;

        /// <summary>
        /// The class that allows for construction for the ValueChooser.
        /// </summary>
        private class Initializer : IQuickSinCalculated, ICustomSerializable
        {
            /// <summary>
            /// Gets or sets the right ear
            /// </summary>
            public QuickSinEar RightEar { get; set; }

            /// <summary>
            /// Gets or sets the both ear
            /// </summary>
            public QuickSinEar BothEars { get; set; }

            /// <summary>
            /// Gets or sets the  left ear
            /// </summary>
            public QuickSinEar LeftEar { get; set; }

            /// <summary>
            /// Serializes the calculated values.
            /// </summary>
            /// <param name="serializer">the serialiazer to use</param>
            public void Serialize(ISerializer serializer)
            {
            }
        }

        /// <summary>
        /// Default Ctor
        /// </summary>
        public QuickSinCalculated()
        {
            // Every ear starts with its own separate QuickSinEar instance, so changing one ear
            // never affects another.
            Initializer initializer = new Initializer
            {
                RightEar = new QuickSinEar(),
                LeftEar = new QuickSinEar(),
                BothEars = new QuickSinEar()
            };
            // The empty Serialize on the Initializer exists only to meet the interface; it is
            // never written out.
            this.CtorHelper(new DelegateValueChooser<IQuickSinCalculated>(initializer));
        }

        /// <summary>
        /// Copy Ctor
        /// </summary>
        /// <param name="other">the calculated values to copy</param>
        public QuickSinCalculated(QuickSinCalculated other)
        {
            // A null argument throws ArgumentNullException before any property is created.
            this.CtorHelper(new DelegateValueChooser<QuickSinCalculated>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Deserializing Ctor
        /// </summary>
        /// <param name="objectSource">the open serialized object source</param>
        public QuickSinCalculated(IObjectSource objectSource)
        {
            // The source is passed on without a null check of its own.
            this.CtorHelper(new DeserializerValueChooser<QuickSinCalculated>(objectSource));
        }

        /// <summary>
        /// Gets or sets the right ear results
        /// </summary>
        public QuickSinEar RightEar
        {
            get { return this.rightEarProperty.Value; }
            set { this.rightEarProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the left ear results
        /// </summary>
        public QuickSinEar LeftEar
        {
            get { return this.leftEarProperty.Value; }
            set { this.leftEarProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the both ears
        /// </summary>
        public QuickSinEar BothEars
        {
            get
            {
                return this.bothEarProperty.Value;
            }

            set
            {
                this.bothEarProperty.Value = value;
            }
        }

        /// <summary>
        /// Property name for the left ear
        /// </summary>
        public static readonly string LeftEarPropertyName = GetPropertyName(x => x.LeftEar);

        /// <summary>
        /// Property name for the right ear values
        /// </summary>
        public static readonly string RightEarPropertyName = GetPropertyName(x => x.RightEar);

        /// <summary>
        /// Property name for the both ear values
        /// </summary>
        public static readonly string BothEarsPropertyName = GetPropertyName(x => x.BothEars);

        /// <summary>
        /// A helper function for the constructors
        /// </summary>
        /// <param name="initialValueChooser">the value chooser to use</param>
        private void CtorHelper(IValueChooser<IQuickSinCalculated> initialValueChooser)
        {
            // Change events from the factory are routed through this object's property-changed
            // event for data binding.
            this.propertyFactory = new PropertyFactory<QuickSinCalculated>(this.OnPropertyChangedEvent);

            // Properties are registered in the order right, left, both. Serialization and
            // deserialization go through this same factory, so changing the order could affect how
            // saved data is read back.
            this.propertyFactory.CreateProperty(
                                    RightEarPropertyName,
                                    out this.rightEarProperty,
                                    initialValueChooser.ChooseSerializable(x => x.RightEar, typeof(QuickSinEar)));

            this.propertyFactory.CreateProperty(
                                    LeftEarPropertyName,
                                    out this.leftEarProperty,
                                    initialValueChooser.ChooseSerializable(x => x.LeftEar, typeof(QuickSinEar)));

            this.propertyFactory.CreateProperty(
                                    BothEarsPropertyName,
                                    out this.bothEarProperty,
                                    initialValueChooser.ChooseSerializable(x => x.BothEars, typeof(QuickSinEar)));
        }

        /// <summary>
        /// Serializes the calculated values to the specified output source
        /// </summary>
        /// <param name="serializer">
        /// Provides a place to output the data needed to restore the 
        /// calculated values to the object source.
        /// </param>
        public void Serialize(ISerializer serializer)
        {
            // Store Moniker/Version so we can recongnize the data during deserialization
            serializer.Name = Moniker;
            // The moniker and version are written before the properties so that a reader can
            // identify the data first.
            SerializableUtil.WriteVersion(serializer, VersionValue);

            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Retrieves the property name
        /// </summary>
        /// <param name="propertyExpression">the property expression to evaluate</param>
        /// <returns>a string that cooresponds to the property value</returns>
        private static string GetPropertyName(Expression<Func<QuickSinCalculated, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<QuickSinCalculated>(propertyExpression);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the QuickSinCalculated.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the QuickSinCalculated.</param>
        /// <returns>True if the specified object equal to the QuickSinCalculated. Otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            QuickSinCalculated other = obj as QuickSinCalculated;
            // Two instances are equal only when all three ear properties match through the factory
            // comparison.
            return other != null
                && base.Equals(obj)
                && this.propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns> a hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // hashcodes are usually a combination of each property's hashcode.
            return ObjectUtil.CalculateHashCode(
                base.GetHashCode(),
                this.propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Unlike QuickSinGroup.Dispose, there are no null checks here, so an ear that was set
            // to null makes Dispose throw NullReferenceException.
            this.propertyFactory.Dispose();
            this.RightEar.Dispose();
            this.LeftEar.Dispose();
            this.BothEars.Dispose();
        }
    }
}
