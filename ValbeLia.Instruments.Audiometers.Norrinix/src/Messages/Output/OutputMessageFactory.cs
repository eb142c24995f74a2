/*
 * Turns stream text into output messages. It gives the MessageFactory base class a way to read the
 * record type, a table from record type to message constructor, and a fallback that wraps raw text
 * in UnknownOutputMessage. One shared instance is reached through Instance.
 */
namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
  using ValbeLia.Instruments.Legacy.Messages;
  using ValbeLia.Instruments.Audiometers.Norrinix.Messages;
  using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output;
  using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders;
  using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Types;
  using System;
  using System.Collections.Generic;
  using System.IO;

  using ValbeLia.Instruments.Legacy.Messages.Encoders;

  public class OutputMessageFactory : MessageFactory<RecordType, IOutputMessage>
  {
    #region Fields

    /// <summary>
    /// Filled with three entries by the constructor. MessageFactories returns this same dictionary
    /// instead of a copy.
    /// </summary>
    private readonly Dictionary<
      RecordType,
      Func<StreamReader, IOutputMessage>
      >
      messageFactories =
        new Dictionary<
          RecordType,
          Func<StreamReader, IOutputMessage>
        >();

    #endregion

    #region Constructors

    /// <summary>
    /// Private, so the only instance is the one SingletonHelper creates.
    /// </summary>
    private OutputMessageFactory()
    {
      // This uses indexer assignment, so registering a record type twice replaces the earlier
      // entry instead of throwing.
      messageFactories[RecordType.Audiometry] = streamReader => new AudiometryTestResultsMessage(streamReader);
      messageFactories[RecordType.TympanometryReflex226Hz] = streamReader => new TympanometryAndReflexTestResults226HzMessage( streamReader);
      messageFactories[RecordType.TympanometryReflex1000Hz] = streamReader => new TympanometryAndReflexTestResults1000HzMessage(streamReader);
    }

    #endregion

    #region Properties

    public static OutputMessageFactory Instance
    {
      get
      {
        // The nested helper's static field initializer builds the factory. The runtime runs a type
        // initializer once, so every caller gets the same object.
        return SingletonHelper.instance;
      }
    }

    #endregion

    #region MessageFactory abstract implementation overrides

    protected override RecordType DecodeMessageType(StreamReader streamReader)
    {
      // Hands reading of the record type to the shared RecordTypeEncoder.Instance.
      return RecordTypeEncoder.Instance.Decode(streamReader);
    }

    protected override Dictionary<
      RecordType,
      Func<StreamReader, IOutputMessage>
      >
      MessageFactories
    {
      get
      {
        return this.messageFactories;
      }
    }

    protected override IOutputMessage CreateUnknownMessage(string encodedMessage)
    {
      // Keeps the raw encoded text in an UnknownOutputMessage instead of decoding it into fields.
      return new UnknownOutputMessage(encodedMessage);
    }

    #endregion

    private static class SingletonHelper
    {
      internal static readonly OutputMessageFactory instance = new OutputMessageFactory();
    }
  }
}
