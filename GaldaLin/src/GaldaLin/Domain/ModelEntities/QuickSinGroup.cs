namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    using System;
    using System.Linq.Expressions;
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;

    /// <summary>
    /// One named group of results. Only CalculatedValues goes through the property factory, so
    /// GroupName is stored and copied beside it but neither compared nor change-tracked.
    /// </summary>
    public class QuickSinGroup : NotifyPropertyChanged, IQuickSinGroup, ICustomSerializable, IDisposable
    {
        /// <summary>
        /// The moniker for the serialized object
        /// </summary>
        public const string Moniker = "QuickSinGroup";

        /// <summary>
        /// Version String for this class
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// The property factory for this object. This handles all of the reads and writes to the properties in the object
        /// while preserving the NotifyPropetyChanged behavior needed for data binding.
        /// </summary>
        private PropertyFactory<QuickSinGroup> propertyFactory;

        /// <summary>
        /// Holds calculated values
        /// </summary>
        private Property<QuickSinCalculated> calculatedValuesePropert;

        /// <summary>
        /// The class that allows for construction for the ValueChooser.
        /// </summary>
        private class Initializer : IQuickSinGroup, ICustomSerializable
        {
            /// <summary>
            /// Gets or sets the group name
            /// </summary>
            public string GroupName { get; set; }

            /// <summary>
            /// Gets or sets the ear results
            /// </summary>
            public QuickSinCalculated CalculatedValues { get; set; }

            /// <summary>
            /// Serializes the group.
            /// </summary>
            /// <param name="serializer">the serialiazer to use</param>
            public void Serialize(ISerializer serializer)
            {
            }
        }

        /// <summary>
        /// Default Ctor
        /// </summary>
        public QuickSinGroup()
        {
            // Every new group starts with a calculated-values object, so callers can reach the ear
            // values without first checking for null.
            Initializer initializer = new Initializer
            {
                CalculatedValues = new QuickSinCalculated()
            };
            // The empty Serialize on the Initializer exists only to meet the interface; it is used
            // to supply starting values and is never written out.
            this.CtorHelper(new DelegateValueChooser<IQuickSinGroup>(initializer));
        }

        /// <summary>
        /// Copy Ctor
        /// </summary>
        /// <param name="other">the group to copy</param>
        public QuickSinGroup(QuickSinGroup other)
        {
            // A null argument throws ArgumentNullException before the factory is built.
            this.CtorHelper(new DelegateValueChooser<QuickSinGroup>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Deserializing Ctor
        /// </summary>
        /// <param name="objectSource">the open serialized object source</param>
        public QuickSinGroup(IObjectSource objectSource)
        {
            // Unlike the copy constructor, the source is passed on here without a null check of
            // its own.
            this.CtorHelper(new DeserializerValueChooser<IQuickSinGroup>(objectSource));
        }

        /// <summary>
        /// Gets or sets the group name
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the ear results
        /// </summary>
        public QuickSinCalculated CalculatedValues
        {
            get { return this.calculatedValuesePropert.Value; }
            set { this.calculatedValuesePropert.Value = value; }
        }

        /// <summary>
        /// The property name for the calculated values
        /// </summary>
        public static readonly string CalculatedValuesPropertyName = GetPropertyName(x => x.CalculatedValues);

        /// <summary>
        /// The property name for the group name
        /// </summary>
        public static readonly string GroupNamePropertyName = GetPropertyName(x => x.GroupName);

        /// <summary>
        /// A helper function for the constructors
        /// </summary>
        /// <param name="initialValueChooser">the value chooser to use</param>
        private void CtorHelper(IValueChooser<IQuickSinGroup> initialValueChooser)
        {
            // Change notifications from the factory are raised through this object's
            // property-changed event, which keeps data binding working.
            this.propertyFactory = new PropertyFactory<QuickSinGroup>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(
                                    CalculatedValuesPropertyName,
                                    out this.calculatedValuesePropert,
                                    initialValueChooser.ChooseSerializable(x => x.CalculatedValues, typeof(QuickSinCalculated)));
            this.GroupName = initialValueChooser.Choose(x => x.GroupName)(GroupNamePropertyName);
        }

        /// <summary>
        /// Serializes the group to the specified output source
        /// </summary>
        /// <param name="serializer">
        /// Provides a place to output the data needed to restore the 
        /// group to the object source.
        /// </param>
        public void Serialize(ISerializer serializer)
        {
            // Store Moniker/Version so we can recongnize the data during deserialization
            serializer.Name = Moniker;
            // The moniker and version are written before the properties, the reverse of the order
            // used in QuickSinTest.Serialize.
            SerializableUtil.WriteVersion(serializer, VersionValue);
            this.propertyFactory.Serialize(serializer);
            serializer.WriteValue(GroupNamePropertyName, this.GroupName);
        }

        /// <summary>
        /// Retrieves the property name
        /// </summary>
        /// <param name="propertyExpression">the property expression to evaluate</param>
        /// <returns>a string that cooresponds to the property value</returns>
        private static string GetPropertyName(Expression<Func<QuickSinGroup, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<QuickSinGroup>(propertyExpression);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the QuickSinGroup.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the QuickSinGroup.</param>
        /// <returns>True if the specified object equal to the QuickSinGroup. Otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            QuickSinGroup other = obj as QuickSinGroup;
            // GroupName plays no part in equality, so groups that differ only in name compare as
            // equal.
            return other != null
                && base.Equals(obj)
                && this.propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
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
            // CalculatedValues is read after the factory has been disposed; the null check covers
            // a group whose calculated values were set to null.
            this.propertyFactory.Dispose();
            this.CalculatedValues?.Dispose();
        }
    }
}
