using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ValbeLia.IxtadorCore.Util;

/// <summary>
/// A stream between a writer and a reader on different threads: Write queues the bytes and Read
/// waits until there are some. Once the stream is closed, Read hands out what is left and then
/// returns 0, the end of the stream.
/// </summary>
public class BlockingStream : Stream
{
    private readonly Queue<byte> buffer = new Queue<byte>();

    private bool isClosed;

    public override int Read(byte[] buffer, int offset, int count)
    {
        lock (this.buffer)
        {
            while (this.buffer.Count == 0 && !isClosed)
            {
                Monitor.Wait(this.buffer);
            }

            var read = Math.Min(count, this.buffer.Count);
            for (var i = 0; i < read; i++)
            {
                buffer[offset + i] = this.buffer.Dequeue();
            }

            return read;
        }
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        lock (this.buffer)
        {
            if (isClosed)
            {
                throw new ObjectDisposedException(nameof(BlockingStream));
            }

            for (var i = 0; i < count; i++)
            {
                this.buffer.Enqueue(buffer[offset + i]);
            }

            Monitor.PulseAll(this.buffer);
        }
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

    public override void SetLength(long value) => throw new NotSupportedException();

    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => true;
    public override long Length => throw new NotSupportedException();
    public override long Position
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    protected override void Dispose(bool disposing)
    {
        lock (buffer)
        {
            isClosed = true;
            Monitor.PulseAll(buffer);
        }

        base.Dispose(disposing);
    }
}
