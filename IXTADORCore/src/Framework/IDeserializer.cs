/*
 * Declares a reader over a named serialized object: it reads raw bytes or named typed values, each
 * reporting success as a bool, and finds nested deserializers by name and optionally by type.
 */
using System;
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Framework
{
    public interface IDeserializer
    {
        /// <summary>
        /// Name of the object being deserialized.
        /// </summary>
        string Name { get; }

        IEnumerable<IDeserializer> Deserializers { get; }

        bool Read(out byte[] value);

        bool Read<TValue>(string name, out TValue value);

        IEnumerable<IDeserializer> FindDeserializers(string name);

        IDeserializer FindDeserializer(string name);

        IDeserializer FindDeserializer(string name, Type type);
    }
}
