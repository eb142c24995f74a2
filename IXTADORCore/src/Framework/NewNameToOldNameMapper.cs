/*
 * Wraps another IDeserializer and, before each lookup by name, replaces a name registered through
 * AddNamePair with its paired older name; unregistered names pass through unchanged. Name,
 * Deserializers and the unnamed byte read go straight to the wrapped deserializer.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    public class NewNameToOldNameMapper : IDeserializer
    {
        public NewNameToOldNameMapper(IDeserializer delagateDeserializer)
        {
            this.delagateDeserializer = ArgumentUtil.VerifyMandatoryArgument(delagateDeserializer, nameof(delagateDeserializer));
            newNameToOldName = new Dictionary<string, string>();
        }
        public string Name { get { return delagateDeserializer.Name; } }
        public IEnumerable<IDeserializer> Deserializers { get { return delagateDeserializer.Deserializers; } }
        public bool Read(out byte[] value) { return delagateDeserializer.Read(out value); }
        public bool Read<TValue>(string name, out TValue value) { return delagateDeserializer.Read(FindOldName(name), out value); }
        public IEnumerable<IDeserializer> FindDeserializers(string name) { return delagateDeserializer.FindDeserializers(FindOldName(name)); }
        /// <summary>
        /// The returned deserializer comes straight from the wrapped one, so its own lookups are
        /// not translated.
        /// </summary>
        public IDeserializer FindDeserializer(string name) { return delagateDeserializer.FindDeserializer(FindOldName(name)); }
        /// <summary>
        /// The type argument is ignored, and the lookup goes through the name-only overload.
        /// </summary>
        public IDeserializer FindDeserializer(string name, System.Type type) { return FindDeserializer(name); }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same new name is added twice.
        /// </summary>
        public void AddNamePair(string newName, string oldName) { newNameToOldName.Add(newName, oldName); }
        private string FindOldName(string newName) { return newNameToOldName.ContainsKey(newName) ? newNameToOldName[newName] : newName; }

        private readonly IDeserializer delagateDeserializer;
        private readonly IDictionary<string, string> newNameToOldName;
    }
}
