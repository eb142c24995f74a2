using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NLog;

namespace ValbeLia.Instruments.Legacy.Messages;

/// <summary>
/// Decodes a record: its type, read from the start of the text, picks the message that reads the
/// whole text again from its first character. A record whose type cannot be read or has no message
/// becomes the unknown message.
/// </summary>
public abstract class MessageFactory<TType, TMessage>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    protected abstract Dictionary<TType, Func<StreamReader, TMessage>> MessageFactories { get; }

    protected abstract TType DecodeMessageType(StreamReader streamReader);

    protected abstract TMessage CreateUnknownMessage(string encodedMessage);

    public TMessage DecodeMessage(string encodedMessage)
    {
        TType messageType;
        try
        {
            using (var streamReader = CreateReader(encodedMessage))
            {
                messageType = DecodeMessageType(streamReader);
            }
        }
        catch (Exception exception)
        {
            Logger.Debug(exception, "The type of message '{0}' could not be read.", encodedMessage);
            return CreateUnknownMessage(encodedMessage);
        }

        if (messageType == null || !MessageFactories.TryGetValue(messageType, out var decode))
        {
            return CreateUnknownMessage(encodedMessage);
        }

        using (var streamReader = CreateReader(encodedMessage))
        {
            return decode(streamReader);
        }
    }

    private static StreamReader CreateReader(string encodedMessage) =>
        new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(encodedMessage ?? string.Empty)), Encoding.ASCII);
}
