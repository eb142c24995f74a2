using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.Instruments.Legacy.Messages;

/// <summary>
/// Creates the fields of a record and keeps them in creation order, which is the order in which
/// they are written and read. Fields created without an encoder take the one the encoder factory
/// gives for their type; numbers and text of a given width take the built-in encoders.
/// </summary>
public class FieldFactory
{
    private readonly IEncoderFactory encoderFactory;
    private readonly List<IFullyEncodable> fields = new List<IFullyEncodable>();

    public FieldFactory(IEncoderFactory encoderFactory)
    {
        this.encoderFactory = encoderFactory;
    }

    protected void Add<TValue>(Field<TValue> field)
    {
        fields.Add(field);
    }

    public void Create<TValue>(out Field<TValue> field) => Create(out field, FindEncoder<TValue>());

    /// <summary>
    /// A mandatory field refuses null.
    /// </summary>
    public void Create<TValue>(out Field<TValue> field, bool isMandatory) where TValue : class =>
        Create(out field, isMandatory, null);

    public void Create<TValue>(out Field<TValue> field, bool isMandatory, TValue defaultValue) where TValue : class =>
        Create(out field, FindEncoder<TValue>(), isMandatory ? new NotNullConstraint<TValue>() : null, defaultValue);

    public void Create<TValue>(out Field<TValue> field, IConstraint<TValue> constraint, TValue defaultValue) =>
        Create(out field, FindEncoder<TValue>(), constraint, defaultValue);

    public void Create<TValue>(out Field<TValue> field, IEncoder<TValue> encoder) =>
        Create(out field, encoder, null, default(TValue));

    public void Create<TValue>(out Field<TValue> field, IEncoder<TValue> encoder, IConstraint<TValue> constraint, TValue defaultValue)
    {
        field = new Field<TValue>(encoder, constraint, defaultValue);
        Add(field);
    }

    public void Create(out Field<int> field, IEncoder<int> encoder, int minimum, int maximum, int defaultValue) =>
        Create(out field, encoder, Range(minimum, maximum), defaultValue);

    /// <summary>
    /// A decimal number right-aligned in the given number of characters.
    /// </summary>
    public void Create(out Field<int> field, int size) => Create(out field, new IntEncoder(size));

    public void Create(out Field<int> field, int size, int minimum, int maximum) =>
        Create(out field, size, minimum, maximum, default(int));

    public void Create(out Field<int> field, int size, int minimum, int maximum, int defaultValue) =>
        Create(out field, new IntEncoder(size), minimum, maximum, defaultValue);

    /// <summary>
    /// A decimal number that may be left blank.
    /// </summary>
    public void Create(out Field<int?> field, int size) => Create(out field, new NullableEncoder<int>(new IntEncoder(size)));

    public void Create(out Field<int?> field, int size, int minimum, int maximum) =>
        Create(out field, new NullableEncoder<int>(new IntEncoder(size)), new NullableConstraint<int>(Range(minimum, maximum)), null);

    /// <summary>
    /// A number written as a whole count of its resolution: with resolution 0.1, 55.5 is written
    /// as 555.
    /// </summary>
    public void Create(out Field<double> field, int size, double minimum, double maximum, double resolution) =>
        Create(out field, size, minimum, maximum, resolution, default(double));

    public void Create(out Field<double> field, int size, double minimum, double maximum, double resolution, double defaultValue) =>
        Create(out field, new DoubleEncoder(size, resolution), Range(minimum, maximum), defaultValue);

    public void Create(out Field<double?> field, int size, double minimum, double maximum, double resolution) =>
        Create(out field, new NullableEncoder<double>(new DoubleEncoder(size, resolution)), new NullableConstraint<double>(Range(minimum, maximum)), null);

    /// <summary>
    /// Text left-aligned in the given number of characters.
    /// </summary>
    public void Create(out Field<string> field, int length) => Create(out field, length, null);

    public void Create(out Field<string> field, int length, string defaultValue) => Create(out field, length, defaultValue, null);

    public void Create(out Field<string> field, int length, string defaultValue, IConstraint<string> constraint) =>
        Create(out field, new StringEncoder(length), constraint, defaultValue);

    /// <summary>
    /// A fixed number of parts, each read by the given function and written by itself.
    /// </summary>
    public void Create<TValue>(out Field<List<TValue>> field, int count, Func<TextReader, TValue> decodeItem) =>
        Create(out field, () => count, decodeItem);

    /// <summary>
    /// The number of parts is asked for when the field is read, so it may come from a field read
    /// before it.
    /// </summary>
    public void Create<TValue>(out Field<List<TValue>> field, Func<int> countFunc, Func<TextReader, TValue> factoryMethod) =>
        Create(out field, new ListEncoder<TValue>(countFunc, factoryMethod));

    public void Encode(TextWriter textWriter)
    {
        foreach (var field in fields)
        {
            field.Encode(textWriter);
        }
    }

    public void Decode(TextReader textReader)
    {
        foreach (var field in fields)
        {
            field.Decode(textReader);
        }
    }

    public override bool Equals(object obj) => obj is FieldFactory other && fields.SequenceEqual(other.fields);

    public override int GetHashCode() => ObjectUtil.CalculateHashCode(fields.Cast<object>().ToArray());

    public override string ToString() => string.Join(", ", fields);

    private IEncoder<TValue> FindEncoder<TValue>() =>
        encoderFactory?.CreateEncoder<TValue>() ??
        throw new FrameworkException("No encoder is known for fields of type {0}.", typeof(TValue).Name);

    private static IConstraint<TValue> Range<TValue>(TValue minimum, TValue maximum) where TValue : IComparable<TValue> =>
        new Constraint<TValue>(new MinimumConstraint<TValue>(minimum), new MaximumConstraint<TValue>(maximum));

    /// <summary>
    /// Applies a constraint to the value of a field that may be left blank.
    /// </summary>
    private sealed class NullableConstraint<TValue> : IConstraint<TValue?> where TValue : struct
    {
        private readonly IConstraint<TValue> constraint;

        public NullableConstraint(IConstraint<TValue> constraint)
        {
            this.constraint = constraint;
        }

        public IEnumerable<Violation> Verify(TValue? value) => value.HasValue ? constraint.Verify(value.Value) : null;
    }
}
