/*
 * Runs XML command documents one at a time, in arrival order, on a dedicated worker thread.
 * QueueCommand pre-validates a document, adds it to the queue under a lock and signals an
 * AutoResetEvent to wake the worker. The worker takes documents out under the same lock and runs
 * each through CommandInvoker. A positive result publishes that command's status, then flushes
 * every remaining queued document with status 2. A ManualResetEvent is cleared while a command
 * runs, which lets ClearPendingCommands wait for the current command to finish before it flushes
 * the queue. Dispose stops the loop and wakes the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using IXTADOR.RemoteAudFramework.Events;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using Microsoft.Practices.Prism.PubSubEvents;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
    public class CommandQueue : IDisposable
    {
        /// <summary>
        /// Per instance, so each queue controls only its own worker.
        /// </summary>
        private bool continueProcessing = true;
        /// <summary>
        /// True from the moment a document is taken off the queue until the finally block runs.
        /// ClearPendingCommands reads it under the lock to tell whether the queue is idle.
        /// </summary>
        private bool commandExecuting = false;

        /// <summary>
        /// Set when a command is queued or the queue is disposed; the worker's wait resets it, so
        /// an empty queue blocks the worker.
        /// </summary>
        private readonly EventWaitHandle waitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Starts signalled, meaning idle. The worker clears it when it takes a document and sets
        /// it again in finally, so ClearPendingCommands can wait on it.
        /// </summary>
        private readonly EventWaitHandle cmdExecutingHandle = new ManualResetEvent(true);
        private readonly object locker = new object();
        /// <summary>
        /// Pending documents in FIFO order; every Enqueue and Dequeue happens under locker.
        /// </summary>
        private readonly Queue<XDocument> commandQueue = new Queue<XDocument>();

        private Thread commandProcesser;
        private ICommandInvoker commandInvoker;
        private IEventAggregator eventAggregator;

        /// <summary>
        /// xsd and res are passed straight to CommandInvoker. The worker thread starts here, so
        /// commands queued right after construction are picked up without any further call.
        /// </summary>
        public CommandQueue(string xsd, IEventAggregator eventAggregator, bool res, IDeviceManager deviceManager)
        {
            this.commandInvoker = new CommandInvoker(xsd, eventAggregator, deviceManager, res);
            this.eventAggregator = eventAggregator;
            this.commandInvoker.DeviceManager = deviceManager;
            continueProcessing = true;
            this.commandProcesser = new Thread(this.ExecuteCommands) { Name = $"IXTADORExecuteCommandsThread" };
            this.commandProcesser.Start();
        }

        private void ExecuteCommands()
        {
            while (continueProcessing)
            {
                XDocument doc = null;
                // The worker waits only when the queue is empty. An event left set by an earlier
                // enqueue can wake it with nothing to do, which the check below handles.
                if (commandQueue.Count == 0)
                {
                    this.waitHandle.WaitOne();
                }

                // Dispose sets the wait handle, so after waking the worker checks the flag before
                // it touches the queue.
                if (!continueProcessing)
                {
                    break;
                }

                if (commandQueue.Count == 0)
                {
                    continue;
                }

                try
                {
                    lock (locker)
                    {
                        // The flag is checked again under the lock, because ClearPendingCommands
                        // may clear it between the earlier check and this point.
                        if (!continueProcessing)
                        {
                            break;
                        }

                        commandExecuting = true;
                        cmdExecutingHandle.Reset();
                        doc = commandQueue.Dequeue();
                    }

                    // A null entry ends the worker loop instead of being executed.
                    if (doc == null)
                    {
                        break;
                    }

                    // Any result above 0 counts as failure. For example, state 3 on command id 7
                    // publishes (7, 3), and each document still queued is then published with
                    // status 2.
                    int state = commandInvoker.TryExecuteCommand(doc);
                    if (state > 0)
                    {
                        this.BroadcastState(commandInvoker.CurrentCommandId, state);
                        this.ClearQueueWithError(2);
                    }
                }
                finally
                {
                    // Because this runs even on break, cmdExecutingHandle cannot stay cleared and
                    // block ClearPendingCommands.
                    commandExecuting = false;
                    cmdExecutingHandle.Set();
                }
            }
        }

        /// <summary>
        /// SetCommand loads each document into the invoker so that CurrentCommandId reports that
        /// document's id. Holding the lock means no enqueue can slip in while the queue is being
        /// drained.
        /// </summary>
        private void ClearQueueWithError(int retErr)
        {
            lock (locker)
            {
                while(commandQueue.Any())
                {
                    var doc = commandQueue.Dequeue();
                    commandInvoker.SetCommand(doc);
                    this.BroadcastState(commandInvoker.CurrentCommandId, retErr);
                }
            }
        }

        /// <summary>
        /// The payload is (command id, state). Without an aggregator nothing is published.
        /// </summary>
        private void BroadcastState(int currentCommandId, int state)
        {
            if (eventAggregator != null)
            {
                Tuple<int, int> tuple = new Tuple<int, int>(currentCommandId, state);
                eventAggregator.GetEvent<CommandExecutedStatusEvent>().Publish(tuple);
            }
        }

        /// <summary>
        /// Returns the CommandNotValid code and queues nothing when pre-validation fails. A return
        /// of 0 means the command was queued, not executed; its outcome is not returned here.
        /// </summary>
        public int QueueCommand(XDocument command)
        {
            if (!commandInvoker.PreValidateCommand(command))
            {
                return (int)CommandError.CommandNotValid;
            }

            lock (locker)
            {
                commandQueue.Enqueue(command);
                waitHandle.Set();
            }

            return 0; // command QUEUED, LATER
        }

        public void Dispose()
        {
            // A command that is already running finishes before the loop sees the cleared flag.
            continueProcessing = false;
            waitHandle.Set();
        }

        public int ClearPendingCommands()
        {
            // The flag is cleared first, so the worker takes no further commands. An idle, empty
            // queue returns 0 at once. Otherwise it waits up to 10000 ms for the running command,
            // flushes what is left with status 4 and returns 0. On timeout it returns 1 and leaves
            // the queue as it is.
            continueProcessing = false;
            lock (locker)
            {
                if (commandQueue.Count == 0 && !commandExecuting)
                {
                    return 0;
                }
            }
            
            if (cmdExecutingHandle.WaitOne(10000))
            {
                this.ClearQueueWithError(4);
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
}
