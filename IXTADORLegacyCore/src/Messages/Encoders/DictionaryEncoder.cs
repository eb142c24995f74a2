using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

/// <summary>
/// Encodes values through a table of codes. A value is written as its code; a code read that has
/// no entry gives the default value, so that subclasses may handle codes of their own.
/// </summary>
public abstract class DictionaryEncoder<TKey, TValue> : IEncoder<TValue>
{
    private readonly List<KeyValuePair<TKey, TValue>> entries = new List<KeyValuePair<TKey, TValue>>();

    public abstract int NumberOfCharacters { get; }

    /// <summary>
    /// The values in the order their codes were added.
    /// </summary>
    public IEnumerable<TValue> DomainValues => entries.Select(entry => entry.Value);

    protected void Add(TKey key, TValue value)
    {
        entries.Add(new KeyValuePair<TKey, TValue>(key, value));
    }

    protected abstract TKey ReadKey(TextReader reader);

    public virtual void Encode(TextWriter textWriter, TValue value)
    {
        if (textWriter == null)
        {
            return;
        }

        foreach (var entry in entries.Where(entry => Equals(entry.Value, value)))
        {
            textWriter.Write(entry.Key);
            return;
        }

        throw new FrameworkException("The value '{0}' has no code.", value);
    }

    public virtual TValue Decode(TextReader textReader)
    {
        if (textReader == null)
        {
            return default(TValue);
        }

        var key = ReadKey(textReader);
        return entries.FirstOrDefault(entry => Equals(entry.Key, key)).Value;
    }
}
