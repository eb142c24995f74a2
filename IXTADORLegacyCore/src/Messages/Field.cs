using System.Collections;
using System.IO;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.Instruments.Legacy.Messages;

/// <summary>
/// One fixed-width field of a record: a value that its encoder writes and reads. Every value set,
/// decoded ones included, must pass the field's constraint; the default given at creation is kept
/// as it is.
/// </summary>
public class Field<TValue> : IFullyEncodable
{
    private readonly IEncoder<TValue> encoder;
    private readonly IConstraint<TValue> constraint;
    private TValue value;

    public Field(IEncoder<TValue> encoder)
        : this(encoder, null, default(TValue))
    {
    }

    public Field(IEncoder<TValue> encoder, IConstraint<TValue> constraint, TValue defaultValue)
    {
        this.encoder = ArgumentUtil.VerifyMandatoryArgument(encoder, nameof(encoder));
        this.constraint = constraint;
        value = defaultValue;
    }

    public TValue Value
    {
        get => value;
        set => this.value = ConstraintUtil.Verify(constraint, value);
    }

    public void Encode(TextWriter textWriter) => encoder.Encode(textWriter, value);

    public void Decode(TextReader textReader) => Value = encoder.Decode(textReader);

    /// <summary>
    /// Lists (the repeated parts of a record) are equal when their items are.
    /// </summary>
    public override bool Equals(object obj) =>
        obj is Field<TValue> other &&
        (Equals(value, other.value) ||
         value is IEnumerable items && !(value is string) && other.value is IEnumerable otherItems &&
         items.Cast<object>().SequenceEqual(otherItems.Cast<object>()));

    public override int GetHashCode() => value is IEnumerable && !(value is string) ? 0 : value?.GetHashCode() ?? 0;

    public override string ToString() => ObjectUtil.ToString(value);
}
