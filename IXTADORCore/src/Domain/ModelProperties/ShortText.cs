using System;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.ModelProperties
{
    /// <summary>
    /// A short piece of text such as a name, an identifier or a serial number. It compares by its
    /// text and is written to XML as the text itself; in a list, each is an element of its own.
    /// A list of names kept in a file (PersistentCollectionProperty) holds it by its text.
    /// </summary>
    [Serializable]
    public class ShortText : IMoniker, ISerializable, IComparable
    {
        public const string ElementName = "ShortText";
        private const string ValueName = "Value";
        private readonly string text;

        public ShortText(string text)
        {
            this.text = text ?? string.Empty;
        }

        public ShortText(IObjectSource objectSource)
        {
            objectSource.Choose(ValueName, out string value);
            this.text = value ?? string.Empty;
        }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = ElementName;
            serializer.WriteValue(ValueName, text);
        }

        public static ShortText CreateShortText(string text)
        {
            return new ShortText(text);
        }

        public static ShortText Convert(string text)
        {
            return new ShortText(text);
        }

        public string Moniker => text;

        /// <summary>
        /// Callers hand a short text to string properties (examiner, facility, reliability of a test).
        /// </summary>
        public static implicit operator string(ShortText shortText)
        {
            return shortText?.text;
        }

        /// <summary>
        /// The text cut to at most maxLength characters.
        /// </summary>
        public string Truncate(int maxLength)
        {
            return StringUtil.Truncate(text, maxLength);
        }

        public bool IsEmpty()
        {
            return text.Length == 0;
        }

        public override string ToString()
        {
            return text;
        }

        public int CompareTo(object obj)
        {
            return string.Compare(text, (obj as ShortText)?.text, StringComparison.CurrentCulture);
        }

        public override bool Equals(object obj)
        {
            return obj is ShortText other && string.Equals(text, other.text, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }
    }
}
