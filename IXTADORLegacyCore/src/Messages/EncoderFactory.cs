using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Messages;

/// <summary>
/// Gives the encoder registered for a value type, or null for a type with none.
/// </summary>
public class EncoderFactory : IEncoderFactory
{
    private readonly Dictionary<Type, object> encoders = new Dictionary<Type, object>();

    protected void Add<TValue>(IEncoder<TValue> encoder)
    {
        encoders[typeof(TValue)] = encoder;
    }

    public IEncoder<TType> CreateEncoder<TType>() =>
        encoders.TryGetValue(typeof(TType), out var encoder) ? (IEncoder<TType>) encoder : null;
}
