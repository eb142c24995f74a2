using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// DomainEntity supports a hierarchy of IsChanged() and IsChanged(propertyName) based on
    /// the messages each object's CompositeProperties advertises.
    ///
    /// <para>Generally there are three general classes of DomainEntity objects with respect
    /// to the lifespan of a top-level object and how the embedded children are often used:</para>
    /// 
    /// <para><b>Value:</b> Are generally small light-
    /// weight objects that are associated with a more complex object.  ShortText is an obvious
    /// example. ShortText has the added complexity of a culture which is, itself, associated
    /// with an object with complexity - CultureInfo.  DomainEntity seeks to work well with
    /// such value objects and the expected WPF view models defined for them, being sensitive
    /// to the idea that they may be "unattached" to their containing parent in ways that allows
    /// each to either be a standalone item or part of a parent entities such as Model.</para>
    ///
    /// <para><b>Nodes:</b> Are larger items than values, but tend to be intended as children
    /// of a collection, often that defined on the Model.  They could be intended as top-level
    /// object, but Model already defines several collections that define how most of the software
    /// is supposed to work, such as everything having CultureInfo assigned to it.
    ///
    /// <para><b>Composite:</b> Composite refers to objects such as Model and Morpheme which themselves gather together
    /// an entire collection of collections, lists, and properties.  Each property of a composite
    /// holds a discrete, ideally, piece of information, which itself could be another composite
    /// item, such as Morpheme holding both a Root and Stem reference).  A difference between
    /// a Composite and a Node is that a Node could theoretically appear in multiple Composite
    /// objects, so it does not hold explicit references to things like a Wave File (a composite
    /// object), but now rather has special code to maintain the intersection of a Morpheme and
    /// other objects of which Morphemes are often a part (perhaps not a great example,
    /// in this case because Morpheme's do have an explicit association with a RootStemMediaSpace
    /// Composite object mostly for the sake of saving/loading, which does also serves as a
    /// model of the actual relationship of morpheme nodes to the relevant types of nodes
    /// with which they are grouped together.</para></para>
    /// </summary>
    public abstract class DomainEntity : Entity, IChanged, IEditable, IDisposable
    {
        /// <summary>
        /// Hides any inherited member of the same name, so DomainEntity.IsEditablePropertyName
        /// always names this class's property.
        /// </summary>
        public new static readonly string IsEditablePropertyName = TypeUtil.GetPropertyName<DomainEntity>(x => x.IsEditable);

        #region  Data Members

        private Property<bool> isEditable;
        private PropertyFactory<DomainEntity> propertyFactory;

        /// <summary>
        /// Subclasses report whether any tracked property has changed since the last
        /// ResetIsChanged.
        /// </summary>
        public abstract bool IsChanged();

        public abstract void ResetIsChanged();

        /// <summary>
        /// Same check, limited to one property by its name.
        /// </summary>
        public abstract bool IsChanged(string propertyName);

        #endregion

        #region Construction

        protected DomainEntity() { CtorHelper(); }
        protected DomainEntity(IEntity entity) : base(entity) { CtorHelper(); }
        protected DomainEntity(IObjectSource objectSource) : base(objectSource) { CtorHelper(); }

        /// <summary>
        /// Every constructor runs this, so each instance has its IsEditable property however it was
        /// built.
        /// </summary>
        private void CtorHelper()
        {
            // Properties made by this factory raise change notification through
            // OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<DomainEntity>(OnPropertyChangedEvent);
            // New and loaded entities start editable.
            propertyFactory.CreateProperty(IsEditablePropertyName, out isEditable, initialValue: true);

        }

        #endregion

        public virtual bool IsEditable { get { return isEditable.Value; } set { isEditable.Value = value; } }

        /// <summary>
        /// Releases the properties made by the factory; overrides should call this base method.
        /// </summary>
        public virtual void Dispose() { propertyFactory.Dispose(); }
    }
}
