using System;
using System.Collections.Generic;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

/// <summary>
/// Encodes the repeated parts of a record: each part writes itself, and reading makes as many
/// parts as the count asks for at that moment.
/// </summary>
public class ListEncoder<TValue> : IEncoder<List<TValue>>
{
    private readonly Func<int> count;
    private readonly Func<TextReader, TValue> decodeItem;

    public ListEncoder(Func<int> count, Func<TextReader, TValue> decodeItem)
    {
        this.count = count;
        this.decodeItem = decodeItem;
    }

    /// <summary>
    /// The width depends on the parts, so a list has none of its own.
    /// </summary>
    public int NumberOfCharacters => throw new NotSupportedException();

    public void Encode(TextWriter textWriter, List<TValue> value)
    {
        foreach (var item in value ?? new List<TValue>())
        {
            ((IEncodable) item).Encode(textWriter);
        }
    }

    public List<TValue> Decode(TextReader textReader)
    {
        var items = new List<TValue>();
        for (var i = count(); i > 0; i--)
        {
            items.Add(decodeItem(textReader));
        }
        return items;
    }
}
