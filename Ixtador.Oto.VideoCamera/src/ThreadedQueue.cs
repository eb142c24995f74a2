/*
 * Runs one background worker that takes items from a locked FIFO one at a time and passes each to
 * the OnDequeue handlers. Producers call Enqueue, which thins out droppable items so that, through
 * Enqueue, at most two of them wait at once, while non-droppable items are kept in order.
 * StartThread must run before anything is consumed, and it also turns enqueuing on. StopThread,
 * Dispose and Stop all end the worker through a shared stop flag and wake event.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace Ixtador.Oto.VideoCamera
{
    /// <summary>
    ///     a queue which is processed from another thread and thread safe
    /// </summary>
    public class ThreadedQueue<T> : IDisposable where T : IQueuedCommandExecutor
    {
        public delegate void DequeueDelegate(T item);

        #region fields

        private readonly Queue<T> baseQueue = new Queue<T>();

        private readonly object lockObject = new object();

        /// <summary>
        /// Auto-reset signal that wakes the worker early; without it the worker still wakes every
        /// 30 ms.
        /// </summary>
        private readonly AutoResetEvent newDataEvent = new AutoResetEvent(false);

        private readonly string name;

        private readonly object startStopLock = new object();

        private readonly ThreadPriority threadPriority;

        /// <summary>
        /// stopThread is read by the worker outside any lock; enabled gates Enqueue and is set by
        /// StartThread, Enable and Disable.
        /// </summary>
        private volatile bool enabled;
        private volatile bool stopThread;
        private Thread thread;

        #endregion

        #region constructors

        public ThreadedQueue()
            : this(null, ThreadPriority.Normal)
        {
        }

        public ThreadedQueue(ThreadPriority threadPriority)
            : this(null, threadPriority)
        {
        }

        public ThreadedQueue(string name)
            : this(name, ThreadPriority.Normal)
        {
        }

        public ThreadedQueue(string name, ThreadPriority threadPriority)
        {
            // With no name given and T named Frame, the thread is called "ThreadedQueue<Frame>
            // thread".
            this.name = name ?? string.Format("ThreadedQueue<{0}> thread", typeof(T).Name);
            this.threadPriority = threadPriority;
        }

        #endregion

        #region properties

        /// <summary>
        /// Also true before any thread has been started, because the field is then null.
        /// </summary>
        public bool InvokeRequired => Thread.CurrentThread != thread;

        /// <summary>
        /// Returns the live queue; callers who use it bypass lockObject and the dropping rules of
        /// Enqueue.
        /// </summary>
        public Queue<T> BaseQueue => baseQueue;

        /// <summary>
        /// Static in a generic class, so each closed type ThreadedQueue&lt;T&gt; has its own flag.
        /// </summary>
        public static bool WarningLoggingEnabled { get; set; }


        #endregion

        #region events

        /// <summary>
        /// Raised on the worker thread outside the queue lock, so handlers may call Enqueue; any
        /// exception a handler throws is swallowed.
        /// </summary>
        public event DequeueDelegate OnDequeue;

        #endregion
        
        #region displacement

        public void StartThread()
        {
            IxtadorCameraLogger.Log(IxtadorCameraLogType.Info, "Starting FrameQueue");
            lock (startStopLock)
            {
                if (thread != null)
                {
                    // When called from the worker itself, for example inside a handler after
                    // StopThread, joining would deadlock, so only the stop request is cancelled
                    // and the running loop carries on.
                    if (thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId)
                    {
                        stopThread = false;
                        return;
                    }
                    // Stops and joins the previous worker first; the nested lock on startStopLock
                    // is re-entrant on the same thread.
                    StopThread();
                }

                enabled = true;
                stopThread = false;
                // The worker inherits the caller's culture settings.
                thread = new Thread(QueueThread)
                {
                    Priority = threadPriority,
                    Name = name,
                    CurrentCulture = Thread.CurrentThread.CurrentCulture,
                    CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
                };
                thread.Start();
            }
        }

        public void StopThread()
        {
            IxtadorCameraLogger.Log(IxtadorCameraLogType.Info, "Stopping FrameQueue");
            lock (startStopLock)
            {
                stopThread = true;
                // Wakes the worker so it sees the flag at once rather than after its 30 ms
                // timeout.
                newDataEvent.Set();
                if (thread == null)
                    return;

                //when called from the context of thread we want to wait later
                // that's why we don't join the thread

                try
                {
                    // Joining from the worker itself would never return, so here the flag is only
                    // left set and the loop exits at its next check.
                    if (thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId)
                        return;
                    thread.Join();
                }
                catch (ThreadStateException)
                {
                    //Thread was not started, but we stop it
                }
            }
        }

        #endregion

        #region other methods

        public void Enqueue(T item)
        {
            lock (lockObject)
            {
                // Items offered while disabled are discarded, not buffered.
                if (!enabled) return;
                if (!item.MayDropFrame)
                {
                    // Returning here skips the signal at the end, so the worker picks the item up
                    // on its next 30 ms timeout or a later signal.
                    baseQueue.Enqueue(item);
                    return;
                }
                else
                {
                    var droppableCount = baseQueue.Count(x => x.MayDropFrame);
                    var queuedCount = baseQueue.Count;
                    // With fewer than two droppable items waiting, the new one is simply appended.
                    if (droppableCount < 2)
                    {
                        baseQueue.Enqueue(item);
                        return;
                    }
                    else
                    {
                        Trace.WriteLine(IxtadorCameraLogType.Info, "FrameQueue: dropping queued frames");
                        // Otherwise every queued droppable item is discarded and only the newest
                        // kept, while non-droppable items keep their order; for example [D1, N,
                        // D2] plus D3 becomes [N, D3].
                        if(droppableCount == queuedCount)
                        {
                            baseQueue.Clear();
                            baseQueue.Enqueue(item);
                        }
                        else
                        {
                            var keptItems = baseQueue.Where(x => !x.MayDropFrame).ToList();
                            baseQueue.Clear();
                            keptItems.ForEach(x => baseQueue.Enqueue(x));
                            baseQueue.Enqueue(item);
                        }
                    }    
                }
            }
            newDataEvent.Set();
        }

        public int EntryCount()
        {
            lock (lockObject)
                return baseQueue.Count;
        }

        public void Clear()
        {
            lock (lockObject)
                baseQueue.Clear();
        }

        public void Enable()
        {
            lock (lockObject) enabled = true;
        }

        public void Disable()
        {
            lock (lockObject) enabled = false;
        }

        private void QueueThread()
        {
            while (true)
            {
                // The 30 ms timeout makes the loop poll even if a signal was missed; the return
                // value is ignored.
                newDataEvent.WaitOne(30, false);
                if (stopThread)
                    return;

                T item;

                lock (lockObject)
                {
                    var count = baseQueue.Count;
                    // continue releases the lock and goes back to waiting.
                    if (count == 0)
                        continue;

                    if (WarningLoggingEnabled && count > 10)
                        Trace.WriteLine(string.Format("[{0}] is large: {1}", name, count));

                    // Only one item is taken per pass, so each item is handled before the next one
                    // is dequeued.
                    item = baseQueue.Dequeue();
                }

                try
                {
                    if (item != null && OnDequeue != null)
                        OnDequeue(item);
                }
                catch (Exception)
                {
                    //ignored
                }

                //incase we skipped waitone for performance reasons
                if (baseQueue.Count != 0)
                    newDataEvent.Set();
            }
        }

        #endregion

        #region From IDisposable

        public void Dispose()
        {
            StopThread();
        }

        public void Stop()
        {
            StopThread ();   
        }

        #endregion
    }
}
