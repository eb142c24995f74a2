/*
 * Joins two streams into one duplex stream: reads come from the consumer, writes and Flush go to
 * the producer. Seeking, length and position are unsupported. Dispose is not overridden, so
 * disposing this stream leaves both inner streams open.
 */
using System;
using System.IO;

namespace ValbeLia.IxtadorCore.Util;

public class CouplingStream : Stream
{
    private readonly Stream producer;

    private readonly Stream consumer;

    public CouplingStream(Stream producer, Stream consumer)
    {
        this.producer = ArgumentUtil.VerifyMandatoryArgument(producer, nameof(producer));
        this.consumer = ArgumentUtil.VerifyMandatoryArgument(consumer, nameof(consumer));
    }

    /// <summary>
    /// Only the producer is flushed; the consumer is never touched here.
    /// </summary>
    public override void Flush()
    {
        producer.Flush();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return consumer.Read(buffer, offset, count);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        producer.Write(buffer, offset, count);
    }

    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => true;
    public override long Length => throw new NotSupportedException();
    public override long Position
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }
}
