using System;
using System.Collections.Generic;
using NLog;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Provides an extensible association between object types and the functions to deserialize those types.  Each OAV module
    /// gets an instance of ObjectFactory to assist with the deserialization of serialized system output such as a visialization
    /// buffer.  Often ObjectFactory has a parent ObjectFactory in another OAV modules deserialization chain. For example, when
    /// a module chooses to deserialize a <see cref="ValbeLia.IxtadorCore.Domain.Model.XyPair"/>, the system's ValbeLia.IxtadorCore ObjectFactory gets invoked by the 
    /// ValbeLia.IxtadorCore ObjectFactory's Deserialize(objectSource, initializer, result) method because the ValbeLia.IxtadorCore assembly looks for a
    /// predefined key that it has registered to deal with the <see cref="ValbeLia.IxtadorCore.Domain.Model.XyPair"/> class.
    /// </summary>
    public class ObjectFactory : IObjectFactory
    {
        /// <summary>
        /// Keyed by the object source's Name.
        /// </summary>
        private readonly Dictionary<string, Func<IObjectSource, object>> objectDeserializers = new Dictionary<string, Func<IObjectSource, object>>();
        private readonly Dictionary<string, Func<IObjectSource, Dictionary<string, object>, object>> initializingObjectDeserializers = new Dictionary<string, Func<IObjectSource, Dictionary<string, object>, object>>();
        private readonly List<IObjectFactory> objectFactories = new List<IObjectFactory>();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        public List<IObjectFactory> ObjectFactories => objectFactories;
        public Dictionary<string, Func<IObjectSource, object>> TypeDeserializers => objectDeserializers;
        public void Add(IObjectFactory objectFactory) { if (objectFactory != null) objectFactories.Add(objectFactory); }
        /// <summary>
        /// A later registration under the same key replaces the earlier one. An empty key or a null
        /// function is ignored without error.
        /// </summary>
        public void Add<TResult>(string key, Func<IObjectSource, TResult> typeDeserializer) { if (!string.IsNullOrEmpty(key) && typeDeserializer != null) objectDeserializers[key] = s => typeDeserializer.Invoke(s); }
        public void Add<TResult>(string key, Func<IObjectSource, Dictionary<string, object>, TResult> typeDeserializer) { if (!string.IsNullOrEmpty(key) && typeDeserializer != null) initializingObjectDeserializers[key] = (s, i) => typeDeserializer.Invoke(s, i); }

        /// <summary>
        /// Given the serialized form's "Name" see if there are objects for this Assembly that identify the object and associate it with a function for deserializing that object type.
        /// If there isn't, then go ahead and try all the other ObjectFactories that are "linked" to this one, returning the first object that is succesfully deserialized.
        /// </summary>
        /// <typeparam name="TResult">Whatever object type the caller is hoping to get an instance of based upon what was serialized</typeparam>
        /// <param name="objectSource">Holds the serialized data from which we want to build an instance of TResult</param>
        /// <param name="result">Holds the deserialized object.</param>
        /// <returns>true upon success, so the caller knows to use result for what they're doing.</returns>
        public bool Deserialize<TResult>(IObjectSource objectSource, out TResult result)
        {
            if (objectSource == null)
            {
                result = default(TResult);
                return false;
            }
            // This factory's own deserializers are tried first; linked factories are asked only if
            // those fail.
            return DeserializeByDeserializers(objectSource, out result) || DeserializeByFactories(objectSource, out result);
        }

        public bool Deserialize<TResult>(IObjectSource objectSource, Dictionary<string, object> initializer, out TResult result)
        {
            if (objectSource == null)
            {
                result = default(TResult);
                return false;
            }
            // Linked factories are called without the initializer.
            return DeserializeByDeserializers(objectSource, initializer, out result) || DeserializeByFactories(objectSource, out result);
        }

        private bool DeserializeByDeserializers<TResult>(IObjectSource objectSource, Dictionary<string, object> initializer, out TResult result)
        {
            // With no initializing deserializer for this name, the plain deserializers are tried.
            // If an initializing deserializer exists but fails, the plain ones are skipped.
            if ((objectSource == null) || !initializingObjectDeserializers.ContainsKey(objectSource.Name)) return DeserializeByDeserializers(objectSource, out result);
            try
            {
                // A failed cast, like any other exception from the deserializer, is logged as a
                // warning and reported as failure.
                result = (TResult)initializingObjectDeserializers[objectSource.Name].Invoke(objectSource, initializer);
                // A result equal to default counts as failure, so a stored 0, false or null
                // returns false even when it was read correctly.
                return !Equals(default(TResult), result);
            }
            catch(Exception error)
            { Logger.Warn($"Failed to deserialize '{objectSource.Name}' of type '{typeof(TResult)}' because {error.Message}. -From DeserializeByDeserializers line 83"); }

            result = default(TResult);
            return false;
        }

        private bool DeserializeByDeserializers<TResult>(IObjectSource objectSource, out TResult result)
        {
            if ((objectSource == null) || !objectDeserializers.ContainsKey(objectSource.Name))
            {
                result = default(TResult);
                return false;
            }
            try
            {
                result = (TResult)objectDeserializers[objectSource.Name].Invoke(objectSource);
                return !Equals(default(TResult), result);
            }
            catch (Exception error)
            { Logger.Warn($"Failed to deserialize '{objectSource.Name}' of type '{typeof(TResult)}' because {error.Message}. -From DeserializeByDeserializers line 104"); }

            result = default(TResult);
            return false;
        }

        private bool DeserializeByFactories<TResult>(IObjectSource objectSource, out TResult result)
        {
            if (objectSource == null)
            {
                result = default(TResult);
                return false;
            }
            // Factories are asked in the order they were added, and the first success wins.
            foreach (var objectFactory in objectFactories)
            {
                if (objectFactory.Deserialize(objectSource, out result)) return true;
            }
            result = default(TResult);
            return false;
        }
    }
}
