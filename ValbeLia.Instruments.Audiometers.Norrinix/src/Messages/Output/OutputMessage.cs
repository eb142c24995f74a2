/*
 * Base class for output records whose header holds a record type, a sequence number, a record
 * index, a record count and a five-character reserved field. All five header fields are Field
 * objects held by one OutputFieldFactory. A message is built with default values, decoded from
 * text, or copied from another message. Encoding, the text form, equality and hashing all go
 * through that factory.
 */
namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
  using ValbeLia.Instruments.Legacy.Messages;

  using ValbeLia.Instruments.Audiometers.Norrinix.Messages;
  using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Types;
  using System.IO;

  using ValbeLia.IxtadorCore.Domain.Communication;
  using ValbeLia.IxtadorCore.Framework;

  using ValbeLia.Instruments.Legacy.Messages.Encoders;

  public abstract class OutputMessage : IOutputMessage
  {
    #region Fields

    /// <summary>
    /// Filler for the reserved field; its five characters match the width 5 passed for that field
    /// in CtorHelper.
    /// </summary>
    private const string ReservedForFutureUseValue = "-----";

    /// <summary>
    /// Static, so every message and all three numeric header fields share this one encoder
    /// instance.
    /// </summary>
    private static readonly HexadecimalEncoder OneDigitHexadecimalEncoder = new HexadecimalEncoder(1, false);

    private Field<RecordType> recordTypeField;

    private Field<int> sequenceNumberField;
      
    private Field<int> recordIndexField;
      
    private Field<int> recordCountField;
      
    private Field<string> reservedForFutureUseField;

    /// <summary>
    /// Holds every header field made in CtorHelper; Encode, ToString, Equals and GetHashCode read
    /// the fields only through this object.
    /// </summary>
    private readonly OutputFieldFactory fieldFactory = new OutputFieldFactory();

    #endregion

    #region Constructors

    protected OutputMessage(RecordType recordType)
    {
      this.CtorHelper(recordType);
    }

    protected OutputMessage(TextReader reader)
    {
      // Passing null makes CtorHelper use Enumeration<RecordType>.DefaultValue. The fields must
      // exist before Decode runs, so the factory has something to fill from the reader.
      CtorHelper(null);

      this.fieldFactory.Decode(reader);
    }

    protected OutputMessage(OutputMessage other)
    {
      // CtorHelper runs first, with the other message's record type, so that the fields exist
      // before the remaining values are copied onto them.
      this.CtorHelper(other.recordTypeField.Value);
      this.sequenceNumberField.Value = other.sequenceNumberField.Value;
      this.recordIndexField.Value = other.recordIndexField.Value;
      this.recordCountField.Value = other.recordCountField.Value;
      this.reservedForFutureUseField.Value = other.reservedForFutureUseField.Value;
    }

    private void CtorHelper(RecordType recordType = null)
    {
      // The null fallback lets the decoding constructor create this field before the record type
      // is known.
      fieldFactory.Create(out this.recordTypeField, true, recordType ?? Enumeration<RecordType>.DefaultValue);
      fieldFactory.Create(out this.sequenceNumberField, OneDigitHexadecimalEncoder, 0, 12, int.MinValue);
      fieldFactory.Create(out this.recordIndexField, OneDigitHexadecimalEncoder, 1, 12, int.MinValue);
      fieldFactory.Create(out this.recordCountField, OneDigitHexadecimalEncoder, 1, 12, int.MinValue);
      fieldFactory.Create(out this.reservedForFutureUseField, 5, ReservedForFutureUseValue);
    }

    #endregion

    #region Properties

    public RecordType RecordType
    {
      get
      {
        return this.recordTypeField.Value;
      }

      private set
      {
        this.recordTypeField.Value = value;
      }
    }

    public int SequenceNumber
    {
      get
      {
        return this.sequenceNumberField.Value;
      }

      set
      {
        this.sequenceNumberField.Value = value;
      }
    }

    public int RecordIndex
    {
      get
      {
        return this.recordIndexField.Value;
      }

      set
      {
        this.recordIndexField.Value = value;
      }
    }

    public int RecordCount
    {
      get
      {
        return this.recordCountField.Value;
      }

      set
      {
        this.recordCountField.Value = value;
      }
    }

    #endregion

    /// <summary>
    /// Virtual, so derived messages can extend the output; the base version writes whatever
    /// fieldFactory holds.
    /// </summary>
    public virtual void Encode(TextWriter textWriter)
    {
      this.fieldFactory.Encode(textWriter);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      // Any OutputMessage subtype passes this cast. Equality then rests only on the field
      // factories, and the runtime types are never compared.
      var other = obj as OutputMessage;

      // ReSharper disable once MergeIntoLogicalPattern
      return other != null && this.fieldFactory.Equals(other.fieldFactory);
    }

    public override string ToString()
    {
      return this.fieldFactory.ToString();
    }

    /// <summary>
    /// Hash of the header values, so equal messages share a hash code.
    /// </summary>
    public override int GetHashCode()
    {
      return this.fieldFactory.GetHashCode();
    }
  }
}
