using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using NLog;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.Instruments.Legacy.Communication;

/// <summary>
/// Exchanges framed text records over a stream, such as a serial port's. A record is sent as the
/// start token, the message's text, its checksum and the end token; an ad hoc message goes out
/// bare. A reader thread cuts the text between a start and an end token out of what arrives and
/// hands it to the subclass, which decodes it and sets LastMessageReceived. The channel owns the
/// stream; a failed read or write ends it with one CommunicationErrorEvent.
/// </summary>
public abstract class MessageChannel : IMessageChannel
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly Stream stream;
    private readonly string startToken;
    private readonly string endToken;
    private readonly object writeLock = new object();
    private IMessage lastMessageReceived;
    private volatile bool isClosed;

    protected MessageChannel(Stream stream, string startToken, string endToken)
    {
        this.stream = ArgumentUtil.VerifyMandatoryArgument(stream, nameof(stream));
        this.startToken = startToken;
        this.endToken = endToken;
        new Thread(ReadExecute) { IsBackground = true, Name = GetType().Name }.Start();
    }

    public event Action<IMessage> MessageReceivedEvent;

    public event Action IoActivityEvent;

    public event Action CommunicationErrorEvent;

    /// <summary>
    /// Setting it reports the message to the MessageReceivedEvent handlers.
    /// </summary>
    public IMessage LastMessageReceived
    {
        get => lastMessageReceived;
        protected set
        {
            lastMessageReceived = value;
            MessageReceivedEvent?.Invoke(value);
        }
    }

    /// <summary>
    /// A message that cannot write itself, null included, sends nothing.
    /// </summary>
    public void SendMessage(IMessage message)
    {
        if (!(message is IEncodable encodable) || isClosed)
        {
            return;
        }

        var textWriter = new StringWriter();
        encodable.Encode(textWriter);
        var text = textWriter.ToString();
        if (!(message is AdHocMessage))
        {
            text = startToken + text;
            text += CalculateAndEncodeChecksum(Encoding.ASCII.GetBytes(text)) + endToken;
        }

        try
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            lock (writeLock)
            {
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
        }
        catch (Exception exception)
        {
            Logger.Debug(exception, "Writing '{0}' failed.", text);
            OnCommunicationError();
            return;
        }

        IoActivityEvent?.Invoke();
    }

    public virtual void Dispose()
    {
        isClosed = true;
        stream.Dispose();
    }

    /// <summary>
    /// Receives the text of one record, between its start and end tokens.
    /// </summary>
    protected abstract void OnReceivedEncodedMessage(string encodedMessage);

    /// <summary>
    /// The checksum written after the text of a record, computed over the start token and the
    /// text; none by default.
    /// </summary>
    protected virtual string CalculateAndEncodeChecksum(byte[] datumToChecksum) => string.Empty;

    private void ReadExecute()
    {
        var buffer = new byte[1024];
        var received = new StringBuilder();
        while (!isClosed)
        {
            int count;
            try
            {
                count = stream.Read(buffer, 0, buffer.Length);
            }
            catch (TimeoutException)
            {
                continue;
            }
            catch (Exception exception)
            {
                Logger.Debug(exception, "Reading failed.");
                count = 0;
            }

            if (count == 0)
            {
                OnCommunicationError();
                return;
            }

            IoActivityEvent?.Invoke();
            received.Append(Encoding.ASCII.GetString(buffer, 0, count));
            foreach (var encodedMessage in CutRecords(received))
            {
                try
                {
                    OnReceivedEncodedMessage(encodedMessage);
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "The received message '{0}' could not be handled.", encodedMessage);
                }
            }
        }
    }

    /// <summary>
    /// Takes the complete records out of the received text; text before a start token is dropped.
    /// </summary>
    private string[] CutRecords(StringBuilder received)
    {
        var text = received.ToString();
        var records = new List<string>();
        while (true)
        {
            var start = text.IndexOf(startToken, StringComparison.Ordinal);
            if (start < 0)
            {
                text = text.Substring(Math.Max(0, text.Length - startToken.Length + 1));
                break;
            }

            var end = text.IndexOf(endToken, start + startToken.Length, StringComparison.Ordinal);
            if (end < 0)
            {
                text = text.Substring(start);
                break;
            }

            records.Add(text.Substring(start + startToken.Length, end - start - startToken.Length));
            text = text.Substring(end + endToken.Length);
        }

        received.Clear().Append(text);
        return records.ToArray();
    }

    private void OnCommunicationError()
    {
        if (isClosed)
        {
            return;
        }

        isClosed = true;
        CommunicationErrorEvent?.Invoke();
    }
}
