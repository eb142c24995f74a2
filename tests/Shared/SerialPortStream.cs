/*
 * Fakes a serial port's byte stream for tests. Deliver queues ASCII bytes that Read hands out, and
 * Write appends ASCII text that Written and WaitForWritten expose. Incoming and written data each
 * have their own lock, and that lock is also the Monitor object waiters sleep on: a reader blocks
 * until Deliver, Pull or Dispose pulses it, and WaitForWritten wakes on each Write. After Pull,
 * reads drain whatever is left and then return 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace ValbeLia.Tests.Shared
{
    /// <summary>
    /// Test helper standing in for a serial port's stream: the test delivers what the instrument
    /// sends and reads what the program wrote. Reading waits for data; once the port is pulled
    /// (Pull or Dispose) and drained, reading gives 0.
    /// </summary>
    public sealed class SerialPortStream : Stream
    {
        /// <summary>
        /// Bytes delivered but not yet read; also the lock and wait object shared by Read, Deliver
        /// and Pull.
        /// </summary>
        private readonly Queue<byte> incoming = new Queue<byte>();
        /// <summary>
        /// Everything the program has written, as ASCII text; also the lock that Write pulses for
        /// WaitForWritten.
        /// </summary>
        private readonly StringBuilder written = new StringBuilder();
        /// <summary>
        /// Set by Pull and never cleared, so from then on Read no longer blocks; guarded by the
        /// incoming lock.
        /// </summary>
        private bool isPulled;

        public void Deliver(string text)
        {
            lock (incoming)
            {
                foreach (var b in Encoding.ASCII.GetBytes(text))
                {
                    incoming.Enqueue(b);
                }
                // PulseAll rather than Pulse, so every reader blocked in Read checks the queue
                // again.
                Monitor.PulseAll(incoming);
            }
        }

        public void Pull()
        {
            lock (incoming)
            {
                // Setting the flag inside the lock means a reader cannot miss it between its check
                // and its wait.
                isPulled = true;
                Monitor.PulseAll(incoming);
            }
        }

        public string Written
        {
            get
            {
                lock (written)
                {
                    return written.ToString();
                }
            }
        }

        /// <summary>
        /// Waits up to fifteen seconds until what was written satisfies the condition, and returns it.
        /// </summary>
        public string WaitForWritten(Func<string, bool> condition)
        {
            lock (written)
            {
                // The deadline is fixed before the loop, so the whole wait is capped at fifteen
                // seconds rather than each pass.
                var deadline = DateTime.UtcNow.AddSeconds(15);
                while (!condition(written.ToString()) && DateTime.UtcNow < deadline)
                {
                    // Waiting releases the lock so Write can append; the 100 ms timeout makes the
                    // loop check the deadline even when no Write pulses.
                    Monitor.Wait(written, 100);
                }
                // After a timeout the text is still returned even though it fails the condition,
                // so the caller must check it.
                return written.ToString();
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (incoming)
            {
                // A loop rather than a single wait, because a woken reader may find the queue
                // already emptied by another reader.
                while (incoming.Count == 0 && !isPulled)
                {
                    Monitor.Wait(incoming);
                }
                var read = 0;
                // Copies at most count bytes and may return fewer. For example, Deliver("ab")
                // followed by Read with count 5 returns 2.
                while (read < count && incoming.Count > 0)
                {
                    buffer[offset + read++] = incoming.Dequeue();
                }
                return read;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (written)
            {
                written.Append(Encoding.ASCII.GetString(buffer, offset, count));
                Monitor.PulseAll(written);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Pulling on dispose wakes any blocked reader, so it drains and gets 0 instead of
            // waiting forever.
            Pull();
            base.Dispose(disposing);
        }

        public override void Flush() { }
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
