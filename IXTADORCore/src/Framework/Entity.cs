using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Super class for all of the entities that represent actual data within each of our composite entities such as ShortText,
    /// Morpheme, MediaSpace, etc.
    /// </summary>
    public abstract class Entity : NotifyPropertyChanged, IEntity, ISerializable
    {
        public new static readonly string EntityIdPropertyName = TypeUtil.GetPropertyName<Entity>(x => x.EntityId);

        protected Guid entityId;

        /// <summary>
        /// A freshly built entity always gets a new random id.
        /// </summary>
        protected Entity() { entityId = Guid.NewGuid(); }

        /// <summary>
        /// This copy constructor ensures that clones have the same GUID as the source
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <param name="entity">The entity.</param>
        protected Entity(IEntity entity)
        {
            ArgumentUtil.VerifyMandatoryArgument(entity, nameof(entity));
            // Copies keep the source id, so a clone and its original compare equal.
            entityId = entity.EntityId;
        }

        protected Entity(IObjectSource objectSource)
        {
            ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));
            objectSource.Choose(EntityIdPropertyName, out string entityId);
            // A missing or empty stored id gets a new Guid. A stored id that is not a valid Guid
            // string makes the Guid constructor throw FormatException.
            this.entityId = string.IsNullOrEmpty(entityId) ? Guid.NewGuid() : new Guid(entityId);
        }

        public Guid EntityId { get { return entityId; } }

        public virtual void Serialize(ISerializer serializer)
        { serializer?.WriteValue(EntityIdPropertyName, entityId.ToString()); }

        #region object overrides

        /// <summary>
        /// Returns TRUE when object references are different but are of the same type AND have the same <see cref="EntityId"/>.
        /// </summary>
        /// <returns></returns>
        public bool IsSameButDifferent(Entity other)
        {
            // True only for two distinct references of the same runtime type that share one id.
            return !(other == null || ReferenceEquals(other, this)
                     || !other.GetType().Equals(GetType())) && other.entityId.Equals(entityId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            Entity entity = obj as Entity;
            if (entity == null) return false;

            // Equality looks at the id alone, so entities of different classes that share an id
            // compare equal.
            return entityId.Equals(entity.entityId);
        }

        public override int GetHashCode() { return entityId.GetHashCode(); }

        #endregion

        /// <summary>
        /// Sets the identifier that uniquely identifies this Entity.
        /// </summary>
        /// <param name="id">The new identifier for this Entity.</param>
        public void SetEntityId(Guid id) { entityId = id; }
    }
    
    /// <summary>
    /// Compares by id only. Null items of a reference type throw when their EntityId is read.
    /// </summary>
    public sealed class EntityEqualityComparer<T> : IEqualityComparer<T> where T : IEntity
    {
        public bool Equals(T x, T y) { return x.EntityId == y.EntityId; }

        public int GetHashCode(T obj) { return obj.EntityId.GetHashCode(); }
    }
}
