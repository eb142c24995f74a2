using System.Collections.Generic;
using System;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Creates objects from a serialized source, by type name or through the factories it delegates
    /// to.
    /// </summary>
    public interface IObjectFactory
    {
        /// <summary>
        /// Dictionary that holds delegates for deserializing object instances.
        /// An object's type name is the key.
        /// </summary>
        Dictionary<string, Func<IObjectSource, object>> TypeDeserializers { get; }

        /// <summary>
        /// Object factories this object factory delegates to for creating object instances.
        /// </summary>
        List<IObjectFactory> ObjectFactories { get; }

        /// <summary>
        /// Returns false when no object could be created.
        /// </summary>
        bool Deserialize<TResult>(IObjectSource objectSource, out TResult result);

        bool Deserialize<TResult>(IObjectSource objectSource, Dictionary<string, object> initializer, out TResult result);
    }
}
