using System;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Domain.ModelProperties
{
    /// <summary>
    /// A longer descriptive text, the long sibling of <see cref="ShortText"/>; it compares by its
    /// text and is written to XML as the text itself.
    /// </summary>
    public class VerboseDescription : IMoniker
    {
        private readonly string text;

        public VerboseDescription(string text)
        {
            this.text = text ?? string.Empty;
        }

        public string Moniker => text;

        public override string ToString()
        {
            return text;
        }

        public override bool Equals(object obj)
        {
            return obj is VerboseDescription other && string.Equals(text, other.text, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }
    }
}
